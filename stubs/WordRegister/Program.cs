// Stand-in for the registration Word's installer makes, for the plain Word stand-in
// (Microsoft.Office.Interop.Word): HKLM\SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot, value Path =
// the folder holding WINWORD.EXE, with a trailing separator. Run with mono, as root, so it lands in
// Mono's LocalMachine registry (/etc/mono/registry), where Config.IsOffice looks.
using System;
using System.IO;
using Microsoft.Win32;

namespace WordRegister
{
    class Program
    {
        static void Main()
        {
            // 本程序所在的文件夹，里面有生成时复制来的Microsoft.Office.Interop.Word.dll
            string folder = Path.GetDirectoryName(typeof(Microsoft.Office.Interop.Word.Application).Assembly.Location) + Path.DirectorySeparatorChar;
            File.WriteAllText(folder + "WINWORD.EXE", "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot"))
            {
                key.SetValue("Path", folder);
            }
            Console.WriteLine("Word stand-in registered: " + folder);
        }
    }
}
