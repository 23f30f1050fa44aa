using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Briberen")]
[assembly: AssemblyProduct("Briberen")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Briberen.Tests")]
