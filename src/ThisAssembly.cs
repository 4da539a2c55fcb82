#pragma warning disable 1591

using System;


[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.5.109.64445")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
internal static class ThisAssembly {
    
    /// <summary>
    /// The version of the assembly, with the Git commit ID as the patch version.
    /// </summary>
    internal const string AssemblyFileVersion = "1.24.81.16245";
    
    /// <summary>
    /// The informational version of the assembly, including the Git commit ID.
    /// </summary>        
    internal const string AssemblyInformationalVersion = "1.24.81+3f758af462";
    
    /// <summary>
    /// The name of the assembly.
    /// </summary>        
    internal const string AssemblyName = "Resto.Front.Api.DalneNix";
    
    /// <summary>
    /// The title of the assembly.
    /// </summary>        
    internal const string AssemblyTitle = "Resto.Front.Api.DalneNix";
    
    /// <summary>
    /// The version of the assembly.
    /// </summary>        
    internal const string AssemblyVersion = "1.24.81.16245";
    
    /// <summary>
    /// The build configuration (debug/release) for this assembly.
    /// </summary>        
    internal const string AssemblyConfiguration = "Release";
    
    /// <summary>
    /// The root namespace for everything in this assembly.
    /// </summary>        
    internal const string RootNamespace = "Resto.Front.Api.DalneNix_ozdvdf50_wpftmp";
    
    /// <summary>
    /// The Git commit ID for this assembly.
    /// </summary>        
    internal const string GitCommitId = "3f758af462dce19195c13683bb6d97f8905e3523";
    
    /// <summary>
    /// The date/time this assembly was canonically committed, in UTC.
    /// </summary>        
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638100808980000000L, global::System.DateTimeKind.Utc);
    
    /// <summary>
    /// A value indicating whether the build was created as a public release.
    /// </summary>        
    internal const bool IsPublicRelease = true;
    
    /// <summary>
    /// A value indicating whether the version is a prerelease version.
    /// </summary>        
    internal const bool IsPrerelease = false;
}

#pragma warning restore 1591
