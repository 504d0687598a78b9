// Stand-in for db4o, written for ITraveller: the members that GenericRepository and the domain
// classes call, over one XML file. Not the db4o library.
using System;
using System.Collections;
using System.Collections.Generic;
using Db4objects.Db4o.Activation;

namespace Db4objects.Db4o
{
    public static class Db4oFactory
    {
        public static IObjectContainer OpenFile(string path)
        {
            return new FileObjectContainer(path);
        }
    }

    public interface IObjectContainer : IDisposable
    {
        IList<T> Query<T>();
        IObjectSet QueryByExample(object template);
        void Store(object obj);
        void Delete(object obj);
        bool Close();
    }

    public interface IObjectSet : IEnumerable
    {
    }

    /// <summary>A field marked with it is never stored.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TransientAttribute : Attribute
    {
    }
}

namespace Db4objects.Db4o.Activation
{
    public enum ActivationPurpose
    {
        Read,
        Write
    }

    public interface IActivator
    {
        void Activate(ActivationPurpose purpose);
    }
}

namespace Db4objects.Db4o.TA
{
    public interface IActivatable
    {
        void Bind(IActivator activator);
        void Activate(ActivationPurpose purpose);
    }
}
