/* Stand-in for the two user32.dll functions that FrmLogin calls, for Mono off Windows, which has
   no user32. Mono loads it for user32.dll through the dllmap in App.config beside it. The window
   manager of the X server places and shows the window itself, so both only report success. */
int SetForegroundWindow(void *hWnd)
{
    return 1;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    return 1;
}
