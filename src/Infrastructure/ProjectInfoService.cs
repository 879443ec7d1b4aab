/*
 * Singleton that maps a project id to the handle of an open project.
 */
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using System;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    internal class ProjectInfoService
    {
        private ProjectInfoService()
        {}

        internal static ProjectInfoService Instance { get; } = new ProjectInfoService();

        /// <summary>
        /// Scans the open projects in order with a case-insensitive ordinal comparison, so "ABC"
        /// matches "abc"; returns the first match's handle, or -1 when no project has that id.
        /// </summary>
        internal int GetProjectById(string stId)
        {
            foreach (var project in APEnvironment.Engine.Projects.Projects)
            {
                if (string.Compare(stId, project.Id, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return project.Handle;
                }
            }

            return -1;
        }
    }
}
