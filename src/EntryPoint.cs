using System;
using SolmeRen.Bootstrap;

internal class EntryPoint
{
    [STAThread]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void Main()
    {
        SolmeRen.Bootstrap.EmbeddedAssemblyResolver.loadEmbeddedAssemblies();
        SolmeRen.App.Main();
        return;
    }

    //----------------------------------------------------------------------------------------------------------------------

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static EntryPoint()
{
    InitializeResolver();
}

//----------------------------------------------------------------------------------------------------------------------

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void InitializeResolver()
{
    // Fixup the embedded dependancy resolver before anything.
    SolmeRen.Bootstrap.EmbeddedAssemblyResolver.loadEmbeddedAssemblies();
    return;
}
} // class...
