/*
 * Contract for configured entity metadata: entity and grid property infos, the entity type and
 * full name, and query criteria built from a key value and a filter.
 */
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Biz.Query;

namespace VALRELIO.Auth.Core.MetaConfig
{
    public interface IMeataConfigPropertyInfos
    {
        IGTPPropertyInfoCollection EntityPropertyInfos { get; }

        IGTPPropertyInfoCollection GridPropertyInofs { get; }

        VALRELIOEntityPropertyInfoType EntityType { get; }

        string VALRELIOEntityFullName { get; }

        Criteria GetCriteria(string queryKeyValue, string fileterExpression);
    }
}
