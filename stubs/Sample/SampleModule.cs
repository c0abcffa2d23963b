// Sample business module for the platform stand-in (not the platform's own code): entity classes and the
// employees' own service. Their metadata is Metadata.xml, their rows Rows.xml.
using System.Collections;
using System.Linq;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.DataObject.Extensions;

namespace VALRELIO.Sample
{
    [Business("VALRELIO.Sample.Dept")]
    public class Dept : BaseTree
    {
        public string ID { get; set; }
    }

    [Business("VALRELIO.Sample.Employee")]
    public class Employee : VALRELIOEntity
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public VALRELIOEnum Kind { get; set; }

        public Dept Dept { get; set; }

        public string Remark { get; set; }
    }

    [Business("VALRELIO.Sample.Employee")]
    public class EmployeeService : EntityService
    {
        public EmployeeService()
            : base("VALRELIO.Sample.Employee")
        {
        }

        /// <summary>A page of the employees, ordered by the given property.</summary>
        public IPagedList QueryPageOrdered(string orderBy, Criteria criteria, int pageSize, int pageIndex)
        {
            IList ordered = Query(criteria).Cast<VALRELIOEntity>().OrderBy(e => e.Get(orderBy).ToString()).ToList();
            return new PagedList(ordered, pageSize, pageIndex);
        }
    }
}
