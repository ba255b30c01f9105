using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides high-resolution versioning information about the current assembly.
/// </summary>
/// <remarks>
/// This type is emitted by the Nerdbank.GitVersioning MSBuild tasks and is constant
/// for the lifetime of a given assembly.
/// Additional instance version information is available from Nerdbank.GitVersioning.VersionOracle
/// </remarks>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[ExcludeFromCodeCoverage]
[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Generated code.")]
internal static class ThisAssembly
{
    /// <summary>
    /// The commit ID from the source control repository from which this assembly was built.
    /// </summary>
    internal const string GitCommitId = "172d546ef046aaf917afad08b722c5a1514e6741";

    internal static readonly DateTime GitCommitDate = new DateTime(638787451510000000L, DateTimeKind.Utc);
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(638787451510000000L, DateTimeKind.Utc);

    /// <summary>
    /// The simple name of the assembly.
    /// </summary>
    internal const string AssemblyName = "Resto.Front.Api.AlmeRex";
    internal const string RootNamespace = "Resto.Front.Api.AlmeRex";
    internal const string AssemblyTitle = "Resto.Front.Api.AlmeRex";

    /// <summary>
    /// The simple configuration name of the assembly, such as Debug, Release, or Retail.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The 4-part version number of the assembly.
    /// </summary>
    internal const string AssemblyVersion = "1.0.0.0";

    /// <summary>
    /// The 4-part version number of the assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.3.5933";

    /// <summary>
    /// The prerelease version of the assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.3+172d546ef0";

    /// <summary>
    /// A flag indicating if the build that produced this assembly was a public release build.
    /// This flag is <c>false</c> if <see cref="IsPrerelease"/> is <c>true</c>.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// A flag indicating if the build that produced this assembly was a prerelease build.
    /// This flag is <c>false</c> if <see cref="IsPublicRelease"/> is <c>true</c>.
    /// </summary>
    internal const bool IsPrerelease = false;
}
