using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using App.Ui;

static class AppStartup
{
    [STAThread]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    static void Main() => MainApplication.Main();
}
