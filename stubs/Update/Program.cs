// Stand-in for Update.exe, the separate updater that dalneTor starts when its own download of an
// update failed. It does no update: it records how it was started, one line in Update.log beside it.
using System;
using System.IO;

namespace Update
{
    class Program
    {
        static void Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update.log");
            File.AppendAllText(log, DateTime.Now.ToString("s") + " " + string.Join(" ", args) + Environment.NewLine);
        }
    }
}
