/*
 * Codes for entity property types. VALRELIOEntityPropertyInfo treats only Entity as an expandable,
 * non-leaf type.
 */
namespace VALRELIO.Auth.ViewFormatter
{
    public enum VALRELIOEntityPropertyInfoType
    {
        Boolean = 1,
        Char = 2,
        DateTime = 3,
        Decimal = 4,
        Double = 5,
        Integer = 6,
        Long = 7,
        Binary = 21,
        VALRELIOEnum = 22,
        String = 23,
        StringClob = 24,
        BinaryBlob = 25,
        Entity = 41,
        RuntimeClass = 42,
        EasyEntity = 98
    }
}
