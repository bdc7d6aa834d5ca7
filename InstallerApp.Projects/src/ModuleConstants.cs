/*
 * Holds the "projects" scope name that ProjectsModule.Scope and every handler here share.
 */
namespace InstallerApp.Projects;

public class ModuleConstants
{
    public const string SCOPE = "projects";
}
