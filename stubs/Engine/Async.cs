// Stand-in for the Unity engine's asynchronous operations (loads, unloads and web requests a script can wait on).
// Everything runs on the frame's thread, so every operation is finished when it is created.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }

        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }

        public Object asset { get; private set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }

        public AssetBundle assetBundle { get; private set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset, Object[] allAssets)
        {
            this.asset = asset;
            this.allAssets = allAssets;
        }

        public Object asset { get; private set; }
        public Object[] allAssets { get; private set; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; private set; }
    }
}
