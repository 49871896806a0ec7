// Part of the stand-in for the Unity engine: networking classes; nothing is sent, the multiplayer server is a host this project does not have.
namespace UnityEngine.Networking;

public class NetworkBehaviour : MonoBehaviour
{
    public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
    public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;
}

public class NetworkIdentity : MonoBehaviour { }

public class NetworkWriter { }

public class NetworkReader { }
