/*
 * Builds request addresses by appending a resource name, with an optional paging query, to a fixed
 * base path.
 */
namespace OneRosterExamples
{
    public class Helper
    {
        public static string SetURL(string call)
        {
            var url = $"https://oneroster.sims.co.uk/ims/oneroster/v1p1/{call}";
            return url;
        }
        public static string SetURL(string call, int offset, int pageSize)
        {
            // The format arguments are swapped, so SetURL("classes", 2000, 1000) ends in
            // "classes?limit=1000&offset=2000".
            var url = $"https://oneroster.sims.co.uk/ims/oneroster/v1p1/{call}" + string.Format("?limit={1}&offset={0}", offset, pageSize);
            return url;
        }

    }
}
