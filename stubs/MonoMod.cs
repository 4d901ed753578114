// Replacement for MonoMod.RuntimeDetour (not served here): Hook and HookEndpointManager, doing real
// detours through the served package Lib.Harmony. Hooks on one method chain, the latest outermost;
// each hook's first parameter is an orig delegate that calls the next inner hook, or the original
// body. Instance methods only, as src/ hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        readonly MethodBase from;
        readonly Delegate to;
        bool applied;

        /// <summary>
        /// MonoMod applies this kind of hook as soon as it is constructed. This stub detours
        /// nothing until Apply is called, and it has no way to undo a hook.
        /// </summary>
        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply()
        {
            if (applied) return;
            applied = true;
            HookChains.Add(from, to);
        }
    }

    static class HookChains
    {
        static readonly Harmony harmony = new("stubs.monomod.runtimedetour");
        static readonly Dictionary<MethodBase, List<Delegate>> chains = new();
        [ThreadStatic] static bool runOriginal;

        internal static void Add(MethodBase method, Delegate hook)
        {
            if (!chains.TryGetValue(method, out var chain))
            {
                chains[method] = chain = new List<Delegate>();
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookChains), nameof(Prefix)));
            }
            chain.Add(hook);
        }

        internal static void Remove(MethodBase method, Delegate hook)
        {
            if (chains.TryGetValue(method, out var chain)) chain.RemoveAt(chain.LastIndexOf(hook));
        }

        static bool Prefix(object __instance, object[] __args, MethodBase __originalMethod)
        {
            if (runOriginal)
            {
                runOriginal = false;
                return true;
            }
            var chain = chains[__originalMethod].ToArray();
            if (chain.Length == 0) return true;
            // Return values are dropped, so a hooked method that returns a value gives its default
            // here. MonoMod returns whatever the outermost hook returns.
            Call(chain, chain.Length - 1, __originalMethod, new[] { __instance }.Concat(__args).ToArray());
            return false;
        }

        static void Call(Delegate[] chain, int index, MethodBase method, object[] selfAndArgs)
        {
            if (index < 0)
            {
                runOriginal = true;
                method.Invoke(selfAndArgs[0], BindingFlags.DoNotWrapExceptions, null, selfAndArgs[1..], null);
                return;
            }
            var hook = chain[index];
            var origType = hook.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
            var orig = Forward(origType, next => Call(chain, index - 1, method, next));
            hook.Method.Invoke(hook.Target, BindingFlags.DoNotWrapExceptions, null, new object[] { orig }.Concat(selfAndArgs).ToArray(), null);
        }

        /// <summary>A delegate of the given type that hands its arguments, boxed, to target.</summary>
        static Delegate Forward(Type delegateType, Action<object[]> target)
        {
            var parameters = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var boxed = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            return Expression.Lambda(delegateType, Expression.Invoke(Expression.Constant(target), boxed), parameters).Compile();
        }
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        public static void Add(System.Reflection.MethodBase method, Delegate hookDelegate) => HookChains.Add(method, hookDelegate);

        public static void Remove(System.Reflection.MethodBase method, Delegate hookDelegate) => HookChains.Remove(method, hookDelegate);
    }
}
