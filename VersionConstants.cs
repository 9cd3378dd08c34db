/// <summary>
/// Holds assembly version values as compile-time constants; the informational version is the file
/// version followed by GitSha.
/// </summary>
internal class VersionConstants
{
	public const string AssemblyVersion = "2.80.0.0";
	public const string AssemblyFileVersion = "2.80.2.0";
	public const string AssemblyInformationalVersion = "2.80.2.0-2019706296585965cadbbe977ceab52a3a604fa5";
	public const string GitSha = "-2019706296585965cadbbe977ceab52a3a604fa5";
	/// <summary>
	/// Milestone and Increment repeat the file version's second and third parts, 80 and 2.
	/// </summary>
	public const int Milestone = 80;
	public const int Increment = 2;
}
