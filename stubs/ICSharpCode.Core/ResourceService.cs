// Stand-in for ICSharpCode.Core's ResourceService, which no package registry here serves.
// Only what this program calls: the start registers its string resources, the code reads them by name.
using System.Collections.Generic;
using System.Resources;

namespace ICSharpCode.Core
{
    public static class ResourceService
    {
        private static readonly List<ResourceManager> stringResources = new List<ResourceManager>();

        /// <summary>
        /// Adds a set of strings that GetString searches, in the order they are registered.
        /// </summary>
        public static void RegisterStrings(ResourceManager resources)
        {
            stringResources.Add(resources);
        }

        /// <summary>
        /// Returns the string registered under the name.
        /// </summary>
        public static string GetString(string name)
        {
            foreach (ResourceManager resources in stringResources)
            {
                string value = resources.GetString(name);
                if (value != null)
                {
                    return value;
                }
            }

            throw new MissingManifestResourceException("No string resource is registered under " + name);
        }
    }
}
