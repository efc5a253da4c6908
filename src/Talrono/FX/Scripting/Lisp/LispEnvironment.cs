/*
 * Implements nested variable scopes: each scope keeps its own names in an ordinal, case-sensitive
 * concurrent dictionary and points to a parent. Lookups walk up the parent chain, while
 * definitions, removals and indexer writes touch only the current scope. Set assigns in the
 * nearest scope that claims the name. Functions given as source text are stored unevaluated and
 * built on their first lookup, after which the result replaces the stored placeholder.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Talrono.FX.Scripting.Lisp
{
    public partial class LispEnvironment :
        IEnumerable<KeyValuePair<string, object>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly LispEnvironment parent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ConcurrentDictionary<string, object> variables =
            new ConcurrentDictionary<string, object>(
                StringComparer.Ordinal);

        public LispEnvironment(LispEnvironment parentEnvironment)
        {
            parent = parentEnvironment;
        }

        public LispEnvironment Parent
        { get { return parent; } }

        /// <summary>
        /// A missing name and a name bound to null both read as null; writes go to this scope
        /// without checking for an existing definition.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                TryGetValue(name, out value);
                return value;
            }
            set { variables[name] = value; }
        }

        public bool TryGetValue(string name, out object value)
        {
            if (variables.TryGetValue(name, out value))
            {
                // Entries created by the string overload of DefineFunction are Lazy. The first
                // read builds the value and stores it back, so later reads and enumeration see the
                // built value.
                var lazy = value as System.Lazy<object>;
                if (lazy != null)
                {
                    value = lazy.Value;
                    variables[name] = value;
                }

                return true;
            }

            // If the name is not found here, the search continues in the parent; a root scope
            // reports false with value left null.
            return Parent != null && Parent.TryGetValue(name, out value);
        }

        public bool Defines(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            return variables.ContainsKey(name);
        }

        public bool Contains(string name)
        {
            if (Defines(name))
                return true;

            var parent = Parent;
            if (parent == null)
                return false;

            return parent.Contains(name);
        }

        public bool Remove(string name)
        {
            object value;
            return variables.TryRemove(name, out value);
        }

        /// <summary>
        /// Duplicates are checked only in this scope, so a child may shadow a parent's name, but
        /// defining the same name twice in one scope throws.
        /// </summary>
        public void Define(string name, object value)
        {
            if (Defines(name))
                throw new LispException(string.Format("Variable \"{0}\" is already defined.", name));

            this[name] = value;
        }

        public void DefineFunction(
            string name,
            Func<object[], object> function)
        {
            Define(name, function);
        }

        public void DefineFunction(
            string name,
            Func<object> function)
        {
            Define(name, function);
        }

        public void DefineFunction(
            string name,
            Func<object[], LispEnvironment, object> function)
        {
            Define(name, function);
        }

        public void DefineFunction(
            string name,
            Delegate function)
        {
            Define(name, function);
        }

        public void DefineFunction(
            string name,
            string expression)
        {
            var definition = new FunctionDefinition();
            definition.Expression = expression;
            definition.Environment = this;

            if (definition.Expression == null)
                throw new ArgumentNullException("expression");

            // The prefix test is case-insensitive and requires the trailing space, so "(LAMBDA (x)
            // x)" passes but "(lambda" followed by a newline is rejected.
            if (
                !definition.Expression.StartsWith("(lambda ", StringComparison.OrdinalIgnoreCase) &&
                !definition.Expression.StartsWith("(@is-f ", StringComparison.OrdinalIgnoreCase) &&
                !definition.Expression.StartsWith("(@is ", StringComparison.OrdinalIgnoreCase)
            )
                throw new ArgumentException("An input expression defines no valid lambda function.", "expression");

            // Building is deferred until the first TryGetValue, so any error from building the
            // function surfaces at first lookup rather than here.
            Define(name, new System.Lazy<object>(new Func<object>(definition.Evaluate)));
        }

        public void Set(string name, object value)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            // Walks outward through the scopes: null means keep looking, true assigns in that
            // scope, and false stops the search and throws. With x defined only in the
            // grandparent, both inner scopes return null and the grandparent's x is replaced.
            for (var e = this; e != null; e = e.Parent)
            {
                var scopeTest = e.ContainsInScope(name);
                if (scopeTest == null)
                    continue;

                // The environment defines or is linked with a given name.
                if (scopeTest.Value)
                    e[name] = value;
                else
                    break;

                return;
            }

            // The name is not attached.
            throw new LispException(string.Format(LispFormatting.NameNotAttachedToEnvironment(), name));
        }

        /// <summary>
        /// The base version answers only true or null; an override can return false to keep Set
        /// from reaching outer scopes.
        /// </summary>
        private protected virtual bool? ContainsInScope(
            string name)
        {
            return Defines(name) ? true : null;
        }

        /// <summary>
        /// Yields only this scope's entries, not inherited ones; function entries that have not
        /// been read yet still appear as Lazy objects.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return variables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        sealed partial class FunctionDefinition
        {
            public string Expression;
            public LispEnvironment Environment;
        }
    }
}
