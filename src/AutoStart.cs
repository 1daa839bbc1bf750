/*
 * Loads the native chart DLL when an instance is built and frees it when that instance is
 * finalized. The constructor tries a fixed chain of locations: the bare file name, the app base
 * directory (with bin/ added under a web request), an internal subfolder of it, and the folder of
 * the assembly that defines AutoLink.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Web;

namespace ChartDirector
{
    class AutoStart
    {
        [DllImport("kernel32.dll",EntryPoint="LoadLibrary")]
        static extern int LoadLibrary(string fullPath);

        [DllImport("kernel32.dll",EntryPoint="FreeLibrary")]
        static extern int FreeLibrary(int handle);

        /// <summary>
        /// Each later lookup runs only while this is still 0, and the finalizer frees it only when
        /// it is nonzero.
        /// </summary>
        int handle = AutoLink.zero;

        internal AutoStart()
        {
            handle = LoadLibrary("netchartdir401.dll");
            if (handle == 0)
            {
                // not found in application path - need to use full path
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                if (HttpContext.Current != null)
                {
                    // .net web
                    bin += "bin/";
                }

                handle = LoadLibrary(bin + "netchartdir401.dll");

                if (handle == 0)
                {
                    // using ChartDirector (bin + internal dll)
                    handle = LoadLibrary(bin + "netchartdir_internal/netchartdir401.dll");
                }

                if (handle == 0)
                {
                    // look in the folder of this assembly
                    string pluginFullPath = Assembly.GetAssembly(typeof(AutoLink)).Location;
                    int separatorPos;
                    // Cutting after the last slash or backslash keeps the folder, so
                    // C:\app\lib\x.dll gives C:\app\lib\ and the DLL name replaces the file name.
                    if ((pluginFullPath != null) && ((separatorPos = pluginFullPath.LastIndexOfAny(new char[] {'\\', '/'})) >= 0))
                        handle = LoadLibrary(pluginFullPath.Substring(0, separatorPos + 1) + "netchartdir401.dll");
                }
            }
        }

        ~AutoStart()
        {
            if (0 != handle)
                FreeLibrary(handle);
        }
    }
}
