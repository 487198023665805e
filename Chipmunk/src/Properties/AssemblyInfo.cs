using System.Reflection;
using System.Runtime.InteropServices;

// Company, product and version make Application.UserAppDataPath, the window title
// (FileIO.GetFormTitle) and the single-instance name.
[assembly: AssemblyTitle("QuaroTra Controller")]
[assembly: AssemblyDescription("Home automation controller")]
[assembly: AssemblyCompany("QuaroTra")]
[assembly: AssemblyProduct("QuaroTra Controller")]
[assembly: AssemblyCopyright("Copyright © QuaroTra")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("2.0.0.0")]
