// Stand-in for the Java side of Xamarin.Android (Java.Lang.Object, Class, reflection, exceptions, Java.Security):
// plain .NET objects; only the classes this device has can be looked up.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every Java-backed object.</summary>
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A Java string handed back as an object (the FCM token).</summary>
    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    /// <summary>A Java exception.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown by <see cref="Class.ForName"/> for a class this device does not have.</summary>
    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A Java class looked up by name. This device loads no Java classes beyond what its stand-ins
    /// bind, so every lookup fails as it does on a device without that library.
    /// </summary>
    public sealed class Class : Object
    {
        Class()
        {
        }

        public static Class ForName(string name)
        {
            throw new ClassNotFoundException(name);
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            throw new Exception("NoSuchMethodException: " + name);
        }
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>A Java method (none can be obtained on this device, see Class.ForName).</summary>
    public sealed class Method : Java.Lang.Object
    {
        Method()
        {
        }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            throw new Java.Lang.Exception("IllegalAccessException");
        }
    }
}

namespace Java.Security
{
    /// <summary>A security provider.</summary>
    public class Provider : Java.Lang.Object
    {
        public Provider(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The device's ordered list of security providers.</summary>
    public static class Security
    {
        static readonly List<Provider> providers = new List<Provider> { new Provider("AndroidOpenSSL"), new Provider("BC"), new Provider("AndroidKeyStore") };

        public static Provider[] GetProviders()
        {
            lock (providers)
                return providers.ToArray();
        }

        /// <summary>Inserts at the 1-based position and returns it, or -1 when a provider of that name is installed.</summary>
        public static int InsertProviderAt(Provider provider, int position)
        {
            lock (providers)
            {
                if (providers.Exists(p => p.Name == provider.Name))
                    return -1;
                position = Math.Clamp(position, 1, providers.Count + 1);
                providers.Insert(position - 1, provider);
                return position;
            }
        }
    }
}

namespace Android.Runtime
{
    /// <summary>An object with a Java peer.</summary>
    public interface IJavaObject
    {
    }

    /// <summary>Marks a parameter whose values come from a Java enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Java-side casts.</summary>
    public static class Extensions
    {
        /// <summary>Casts a Java object to a bound type; a wrong type throws as in Java.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            return instance as TResult ?? throw new InvalidCastException("ClassCastException: " + instance.GetType().Name);
        }
    }

    /// <summary>Keeps the generated Resource ids of an app (they are final here).</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
