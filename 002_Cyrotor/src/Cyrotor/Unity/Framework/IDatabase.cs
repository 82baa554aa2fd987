/*
 * Defines a keyed table of elements, each named by a StaticString, with lookup, listing and
 * shuffled enumeration. IDatabaseControl is an internal interface for loading XML files with
 * optional overrides and extra types, and for rolling back to a revision.
 */
using Cyrotor.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
    internal interface IDatabaseControl
    {
        bool LoadFile(string path, XmlAttributeOverride[] overrides = null, XmlExtraType[] extraTypes = null);

        /// <summary>
        /// The revision is an int that identifies the state to return to.
        /// </summary>
        void RollbackTo(int revision);
    }

    public interface IDatabase<T> : IEnumerable, IEnumerable<T> where T : IDatatableElement
    {
        bool ContainsKey(StaticString key);

        T GetValue(StaticString key);

        /// <summary>
        /// This overload takes defaultValue as the value to return for a missing key.
        /// </summary>
        T GetValue(StaticString key, T defaultValue);

        T[] GetValues();

        IEnumerable<T> Shuffle();

        bool TryGetValue(StaticString key, out T value);
    }

    /// <summary>
    /// Elements expose their Name, which is the StaticString type used as the lookup key.
    /// </summary>
    public interface IDatatableElement
    {
        StaticString Name { get; }
    }
}
