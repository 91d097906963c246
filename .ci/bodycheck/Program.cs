using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

/// <summary>
/// Binds every file of src (but the repeats the project leaves out) against the built stand-ins and prints all errors.
/// Usage: dotnet run --project .ci/bodycheck -- src stubs/bin/Debug/net10.0/Stubs.dll errors.txt
/// </summary>
public static class BodyCheck
{
	public static int Main(string[] args)
	{
		var parse = new CSharpParseOptions(LanguageVersion.Preview, preprocessorSymbols: new[] { "DEVELOPMENT_BUILD" });
		var trees = Directory.GetFiles(args[0], "*.cs", SearchOption.AllDirectories)
			.Where(f => !f.Contains("/obj/") && !f.Contains("/bin/") && !f.EndsWith("IAlterationFireProjectileInfoProvider.2.cs"))
			.AsParallel()
			.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), parse, f))
			.ToList();
		var references = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll")
			.Where(f => Path.GetFileName(f).StartsWith("System") || Path.GetFileName(f).StartsWith("Microsoft") || Path.GetFileName(f) == "netstandard.dll")
			.Select(f => (MetadataReference)MetadataReference.CreateFromFile(f)).ToList();
		references.Add(MetadataReference.CreateFromFile(args[1]));
		references.Add(MetadataReference.CreateFromFile(typeof(Newtonsoft.Json.JsonConvert).Assembly.Location));
		var compilation = CSharpCompilation.Create("Mercury", trees, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true, nullableContextOptions: NullableContextOptions.Disable));
		var errors = new System.Collections.Concurrent.ConcurrentBag<string>();
		Parallel.ForEach(trees, tree =>
		{
			foreach (var diagnostic in compilation.GetSemanticModel(tree).GetDiagnostics())
			{
				if (diagnostic.Severity == DiagnosticSeverity.Error)
				{
					errors.Add(diagnostic.ToString());
				}
			}
		});
		File.WriteAllLines(args[2], errors.OrderBy(s => s));
		Console.WriteLine(errors.Count + " errors");
		return 0;
	}
}
