/*
 * Clears one attribute flag from a file, reporting a missing file or access failure through
 * Environment.ExitCode and a Trace message instead of throwing; only a null path throws.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace AttributeChanger
{
    class AttributeChanger
    {
        public AttributeChanger()
        {
        }

        public void RemoveAttribute(string path, FileAttributes atr)
        {
            if (path == null)
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(path))
            {
                // Exit code 1 marks a file missing before any attribute is read; codes 2 to 4 mark
                // failures raised inside the try block.
                Environment.ExitCode = 1;
                Trace.WriteLine("File doesn not exist");
                return;
            }

            try
            {
                FileAttributes attributes = File.GetAttributes(path);
                // Writes only when the flag is set; for ReadOnly|Hidden with atr ReadOnly, the
                // mask leaves Hidden.
                if (attributes.HasFlag(atr))
                {
                    attributes = attributes & ~atr;
                    File.SetAttributes(path, attributes);
                }
            }
            catch (FileNotFoundException e)
            {
                Environment.ExitCode = 2;
                Trace.WriteLine("File " + path + " does not exist : " + e.ToString());
            }
            catch (DirectoryNotFoundException e)
            {
                Environment.ExitCode = 3;
                Trace.WriteLine("Directory of " + path + " not found : " + e.ToString());
            }
            catch (UnauthorizedAccessException e)
            {
                Environment.ExitCode = 4;
                Trace.WriteLine("Can't access " + path + " : " + e.ToString());
            }
        }
    }
}
