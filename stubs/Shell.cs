/*
 * Stand-in of the CMS host's shell: the protected root path that add-on files are served under,
 * and the admin menu that add-ons provide items for.
 */
using Microsoft.AspNetCore.Http;

namespace EPiServer.Shell
{
    public static class Paths
    {
        public static string ProtectedRootPath { get; set; } = "/cms/";
    }
}

namespace EPiServer.Shell.Navigation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : Attribute
    {
    }

    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    public class MenuItem
    {
        public MenuItem(string text, string path)
        {
            Text = text;
            Path = path;
        }

        public string Text { get; set; }

        public string Path { get; set; }

        public string Url { get; set; }

        public Func<HttpContext, bool> IsAvailable { get; set; } = context => true;

        public int SortIndex { get; set; }

        public string AuthorizationPolicy { get; set; }
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url) : base(text, path)
        {
            Url = url;
        }
    }
}
