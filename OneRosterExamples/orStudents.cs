/*
 * Directs the shared user paging at the Students resource.
 */
namespace OneRosterExamples
{
    public class orStudents : _BaseUsers
    {
        public override string GetType
        {
            get
            {
                return "Students";
            }
        }
    }
}
