/*
 * Clears the read-only flag on desktop.ini in the all-users desktop folder, leaving the outcome in
 * the process exit code.
 */
using System;
using System.IO;

namespace AttributeChanger
{
    class Program
    {
        static void Main(string[] args)
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            string desktopIniPath = desktopPath + "\\desktop.ini";

            AttributeChanger ac = new AttributeChanger();
            ac.RemoveAttribute(desktopIniPath, FileAttributes.ReadOnly);
        }
    }
}
