/*
 * Contract for types that convert themselves to a byte array and back.
 */
namespace Firefly.Networking.Serialization
{
    public interface ISerializable
    {
        byte[] Serialize();
        void Deserialize(byte[] blob);
    }
}
