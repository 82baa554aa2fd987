/*
 * Object whose settings are written and read through an AstarSerializer.
 */
namespace Pathfinding
{
    public interface ISerializableObject
    {
        void SerializeSettings(AstarSerializer serializer);

        void DeSerializeSettings(AstarSerializer serializer);
    }
}
