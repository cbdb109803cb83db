// Stand-in for Photon PUN's PhotonView, Photon.MonoBehaviour, [PunRPC] and PhotonTargets.
// RPCs are delivered to the [PunRPC] methods of the view's GameObject components; with only the local
// player in a room (or offline), the master client is local, so they run here, on the next frame.
using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    MasterClient
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    // Calls every [PunRPC] method of that name and parameter count on this GameObject's components.
    internal void Execute(string methodName, object[] parameters)
    {
        int found = 0;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.IsDefined(typeof(PunRPC), false) && m.GetParameters().Length == parameters.Length)
                    {
                        m.Invoke(mb, parameters);
                        found++;
                    }
                }
            }
        }
        if (found == 0)
            UnityEngine.Debug.LogError("PhotonView on '" + gameObject.name + "' has no [PunRPC] method " + methodName + " taking " + parameters.Length + " parameter(s)");
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        // The PhotonView on the same GameObject; one is added if the scene did not set one up.
        public PhotonView photonView
        {
            get
            {
                PhotonView view = GetComponent<PhotonView>();
                if (view == null)
                    view = gameObject.AddComponent<PhotonView>();
                return view;
            }
        }
    }
}
