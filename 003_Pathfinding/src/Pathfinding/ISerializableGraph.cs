/*
 * Serializable graph that writes and reads its nodes with an AstarSerializer, and creates an array
 * of num nodes.
 */
namespace Pathfinding
{
    public interface ISerializableGraph : ISerializableObject
    {
        void SerializeNodes(Node[] nodes, AstarSerializer serializer);

        void DeSerializeNodes(Node[] nodes, AstarSerializer serializer);

        Node[] CreateNodes(int num);
    }
}
