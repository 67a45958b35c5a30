/*
 * Receives proxied interface calls as a MethodInfo plus an argument list, and returns a typed
 * task, a plain task, an async stream or an observable.
 */
using System.Reflection;

namespace CoreRPC.CodeGen;

internal interface IRealProxy
{
    Task<T> Invoke<T>(MethodInfo method, System.Collections.IEnumerable args);
    Task Invoke(MethodInfo method, System.Collections.IEnumerable args);
    IAsyncEnumerable<T> InvokeStreaming<T>(MethodInfo method, System.Collections.IEnumerable args);
    IObservable<T> InvokeObservable<T>(MethodInfo method, System.Collections.IEnumerable args);
}
