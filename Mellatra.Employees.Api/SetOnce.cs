/*
 * Holds a value that can be assigned only once; a second assignment throws. Reads and writes lock
 * on a per-instance object, or on a shared static one when the struct was created with default
 * instead of the constructor. Being a struct, it is copied on assignment, so each copy tracks its
 * own set flag.
 */
using System;
using JetBrains.Annotations;

namespace Mellatra
{
    public struct SetOnce<T>
    {
        /// <summary>
        /// Static per closed generic type, so every default-created SetOnce&lt;T&gt; of one T
        /// shares this lock.
        /// </summary>
        private static readonly object DefaultSyncLock = new object();

        private readonly object _syncLock;
        private readonly bool _throwIfNotSet;

        private bool _set;
        private T _value;

        /// <summary>
        /// With throwIfNotSet true, reading before the value is set throws; otherwise the read
        /// returns default(T).
        /// </summary>
        public SetOnce(bool throwIfNotSet)
        {
            _syncLock = new object();
            _throwIfNotSet = throwIfNotSet;
            _set = false;
            _value = default(T);
        }

        public T Value
        {
            get
            {
                lock (_syncLock ?? DefaultSyncLock)
                {
                    if (!_set && _throwIfNotSet)
                        throw new InvalidOperationException("Value has not yet been set.");
                    return _value;
                }
            }
            set
            {
                lock (_syncLock ?? DefaultSyncLock)
                {
                    // Assigning again throws even when the new value equals the stored one.
                    if (_set)
                        throw new InvalidOperationException("Value has already been set.");
                    _set = true;
                    _value = value;
                }
            }
        }

        /// <summary>
        /// This is read without taking the lock.
        /// </summary>
        public bool HasValue { get { return _set; } }

        public static implicit operator T(SetOnce<T> toConvert)
        {
            // This bypasses both the lock and the not-set check, so an unset instance converts to
            // default(T) even when throwIfNotSet is true.
            return toConvert._value;
        }

        public override string ToString()
        {
            // This goes through Value, so it throws for an unset instance created with
            // throwIfNotSet true.
            return Value.ToString();
        }

        public override int GetHashCode()
        {
            // http://stackoverflow.com/questions/816933/is-there-a-built-in-way-to-hash-object/817028#817028
            {
                var self = this;
                var result = new Lazy<int>(() =>
                {
                    unchecked
                    {
                        int hash = (int)2166136261;
                        hash *= 16777619 ^ typeof(T).GetHashCode();
                        // The hash mixes T's type with the current Value, so it also throws when
                        // the instance is unset and a value is required.
                        hash *= 16777619 ^ self.Value.GetHashCode();
                        return hash;
                    }
                });
                return result.Value;
            }
        }

        public override bool Equals(object obj)
        {
            // Another SetOnce is unwrapped first, so two instances compare by value, and a raw T
            // can be compared directly.
            if (obj is SetOnce<T>)
                obj = ((SetOnce<T>)obj).Value;
            return object.Equals(Value, obj);
        }
    }
}
