// Stand-in for Photon PUN (Photon.Pun): one client in this process. The other copies of a
// PhotonView are the views in the scene with the same ViewID; an RPC runs their [PunRPC] methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { Others }

    public class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        public static bool IsMasterClient { get; set; }

        // The prefabs that InstantiateSceneObject loads by name.
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject instance = UnityEngine.Object.Instantiate(Prefabs[prefabName]);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            return instance;
        }

        public static void Destroy(GameObject targetGo) { UnityEngine.Object.Destroy(targetGo); }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public bool IsMine;

        /// <summary>
        /// Ownership passes at once in this stub, unlike Photon PUN, where this only sends a
        /// request and IsMine changes later, if the view's ownership transfer option allows it.
        /// </summary>
        public void RequestOwnership() { IsMine = true; }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (PhotonView view in Engine.Objects.Select(o => o.GetComponent<PhotonView>()).Where(v => v != null && v != this && v.ViewID == ViewID).ToList())
            {
                foreach (MonoBehaviour behaviour in view.gameObject.Components.OfType<MonoBehaviour>())
                {
                    MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (method?.GetCustomAttribute<PunRPC>() != null)
                    {
                        method.Invoke(behaviour, parameters);
                    }
                }
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}
