/*
 * Directs the shared user paging at the Teachers resource.
 */
namespace OneRosterExamples
{
    public class orTeachers : _BaseUsers
    {
        public override string GetType
        {
            get
            {
                return "Teachers";
            }
        }
    }
}
