/*
 * Exposes one shared MyComputer instance through the static Computer property, so every caller
 * reads the same object.
 */
namespace BetterRoblox.My
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule, System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "10.0.0.0"), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class MyProject
    {
        /// <summary>
        /// Created once, when the class's static fields first initialize.
        /// </summary>
        private static readonly MyComputer m_Computer = new MyComputer();

        internal static MyComputer Computer
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return m_Computer;
            }
        }
    }
}
