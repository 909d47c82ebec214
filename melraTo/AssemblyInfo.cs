using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("melraTo.dll")]
[assembly: AssemblyDescription("Script Editor Add-In")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Software www.software.example")]
[assembly: AssemblyProduct("melraTo.dll")]
[assembly: AssemblyCopyright("Example Software www.software.example")]
[assembly: AssemblyTrademark("Example Software")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("9ed27d0a-f5cc-417b-9b29-31242e54435b")]
[assembly: AssemblyVersion("2.0.0.1")]
[assembly: InternalsVisibleTo("melraTo.Tests")]
