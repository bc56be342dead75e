// Stand-in for the PowerShell host (System.Management.Automation), which no served package offers
// for net48 with Runspace.CreatePipeline. It holds only the members Preconfig.RunScript calls. It
// runs no script: Invoke throws NotSupportedException, so a caller sees that no PowerShell host is
// here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSObject
    {
    }
}

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            return new Runspace();
        }
    }

    public class Runspace
    {
        public void Open()
        {
        }

        public void Close()
        {
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline();
        }
    }

    public class Pipeline
    {
        private readonly CommandCollection m_commands = new CommandCollection();

        public CommandCollection Commands { get { return m_commands; } }

        public Collection<PSObject> Invoke()
        {
            throw new NotSupportedException("No PowerShell host is available to run " + m_commands.Count + " command(s).");
        }
    }

    /// <summary>
    /// The script texts and command names in the order they were added.
    /// </summary>
    public class CommandCollection : List<string>
    {
        public void AddScript(string scriptContents)
        {
            Add(scriptContents);
        }
    }
}
