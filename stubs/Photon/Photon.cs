// Stand-in of the Photon Unity Networking client (PUN), the types the game's scripts use, in
// the global namespace as PUN has them. Without a server it leaves the game unconnected.
using System.Collections;
using UnityEngine;

public enum PeerState { Uninitialized, Connecting, Connected, Disconnecting, Disconnected, JoinedLobby, Joining, Joined, Leaving }
public enum PhotonTargets { All, Others, MasterClient }

public class PhotonViewID
{
    public int ID { get; }
    public PhotonPlayer owner { get; }
    public PhotonViewID(int id, PhotonPlayer owner) { ID = id; this.owner = owner; }
}

public class PhotonPlayer
{
    public int ID { get; }
    public string name { get; internal set; }
    public bool isLocal { get; }
    public Hashtable customProperties { get; } = new Hashtable();
    public bool isMasterClient => PhotonNetwork.masterClient == this;
    public PhotonPlayer(int id, string name, bool isLocal) { ID = id; this.name = name; this.isLocal = isLocal; }
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (DictionaryEntry e in propertiesToSet) customProperties[e.Key] = e.Value;
    }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
    public bool isWriting { get; }
    public void SendNext(object obj) { }
    public object ReceiveNext() => null;
}

public class RoomInfo
{
    public string name { get; protected set; }
    public bool open { get; protected set; } = true;
}

public class Room : RoomInfo
{
    public new bool open { get => base.open; set => base.open = value; }
    public int playerCount => PhotonNetwork.playerList.Length;
}

public class PhotonView : MonoBehaviour
{
    public Component observed;
    public PhotonViewID viewID { get; internal set; }
    public PhotonPlayer owner => viewID?.owner;
    public bool isMine => owner == null || owner == PhotonNetwork.player;
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) =>
        PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
}

public static class PhotonNetwork
{
    public static bool connected => false;
    public static PeerState connectionStateDetailed => PeerState.Disconnected;
    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, "", true);
    public static PhotonPlayer masterClient => null;
    public static PhotonPlayer[] playerList => new PhotonPlayer[0];
    public static string playerName { get => player.name; set => player.name = value; }
    public static Room room => null;
    public static int sendRate { get; set; }
    public static int sendRateOnSerialize { get; set; }
    public static void ConnectUsingSettings(string gameVersion) { }
    public static void CreateRoom(string roomName) { }
    public static void JoinRoom(RoomInfo listedRoom) { }
    public static RoomInfo[] GetRoomList() => new RoomInfo[0];
    public static void Disconnect() { }
    public static void Destroy(GameObject go) { }
    public static void DestroyPlayerObjects(PhotonPlayer player) { }
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => null;
    public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters) { }
    public static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, params object[] parameters) { }
    public static void SetSendingEnabled(int group, bool enabled) { }
}
