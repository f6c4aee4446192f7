// Stand-in for the async/await plug-in for Unity: awaiting the engine's downloads and async operations,
// logging faults of tasks nobody awaits, and waiting for a task from a coroutine.
// Every engine operation is finished when created, so awaiting one continues at once.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public static class AwaitExtensions
{
    // A download that failed throws its error at the await.
    public static TaskAwaiter<WWW> GetAwaiter(this WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            return Task.FromException<WWW>(new Exception("WWW download failed, url=" + www.url + " error=" + www.error)).GetAwaiter();
        }
        return Task.FromResult(www).GetAwaiter();
    }

    public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
    {
        return Task.CompletedTask.GetAwaiter();
    }

    public static TaskAwaiter<UnityEngine.Object> GetAwaiter(this ResourceRequest request)
    {
        return Task.FromResult(request.asset).GetAwaiter();
    }

    public static TaskAwaiter<AssetBundle> GetAwaiter(this AssetBundleCreateRequest request)
    {
        return Task.FromResult(request.assetBundle).GetAwaiter();
    }

    public static TaskAwaiter<UnityEngine.Object> GetAwaiter(this AssetBundleRequest request)
    {
        return Task.FromResult(request.asset).GetAwaiter();
    }

    // The request's errors are left for the caller to read (isNetworkError, isHttpError, error).
    public static TaskAwaiter<UnityWebRequestAsyncOperation> GetAwaiter(this UnityWebRequestAsyncOperation operation)
    {
        return Task.FromResult(operation).GetAwaiter();
    }

    // Logs the task's fault, now or whenever it happens.
    public static void WrapErrors(this Task task)
    {
        task.ContinueWith(t =>
        {
            foreach (Exception e in t.Exception.InnerExceptions) Debug.LogException(e);
        }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    // Yields null until the task is done, then rethrows its fault.
    public static IEnumerator AsIEnumerator(this Task task)
    {
        while (!task.IsCompleted) yield return null;
        task.GetAwaiter().GetResult();
    }
}
