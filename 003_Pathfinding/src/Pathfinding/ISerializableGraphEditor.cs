/*
 * Editor-side saving and loading of a NavGraph's settings through an AstarSerializer.
 */
namespace Pathfinding
{
    public interface ISerializableGraphEditor
    {
        void SerializeSettings(NavGraph target, AstarSerializer serializer);

        void DeSerializeSettings(NavGraph target, AstarSerializer serializer);
    }
}
