using System.Reflection;


[assembly: AssemblyTitle("Expert")]
[assembly: AssemblyProduct("Expert")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCopyright("Copyright Ò  QuaviRen 2025")]
