/*
 * Describes one property: its names, its leaf, visible and extra-data flags, and a property info
 * collection.
 */
namespace VALRELIO.Auth.ViewFormatter
{
    public interface IGTPPropertyInfo
    {
        string Name { get; }

        string DisplayName { get; }

        bool isLeafNode { get; }

        bool IsVisible { get; }

        bool IsExtData { get; }

        IGTPPropertyInfoCollection PropertyInfos { get; }
    }
}
