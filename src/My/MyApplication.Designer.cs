namespace BetterRoblox.My
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "10.0.0.0"), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase
    {
    }
}
