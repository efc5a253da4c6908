/*
 * Builds a LispEnvironment preloaded with global values and built-in functions, and hands it out
 * through a weak reference, so the cache alone does not keep it alive and it is rebuilt after the
 * garbage collector reclaims it. Every binding name comes from ResourceStrings.GetString, so the
 * text of each name is fixed by the resource table and not by this code. A binding is either a
 * value assigned through the indexer, a delegate over LispFunctions whose cast picks the
 * DefineFunction overload, or a definition given as a second resource string.
 */
using Talrono.FX;
using Talrono.FX.Scripting.Lisp;
using System;
using System.Collections.Generic;

static class LispEnvironmentCache
{
    /// <summary>
    /// Null until the first request; afterwards the same WeakReference object is kept, and only its
    /// target changes.
    /// </summary>
    static WeakReference<LispEnvironment> cachedEnvironment;

    /// <summary>
    /// The first request builds an environment and stores it without locking. Later requests lock
    /// on the stored WeakReference and rebuild only when its target has been collected, so a caller
    /// that keeps the returned environment keeps it cached.
    /// </summary>
    public static LispEnvironment GetEnvironment()
    {
        if (cachedEnvironment == null)
        {
            var environment = CreateEnvironment();
            var weakReference = new WeakReference<LispEnvironment>(environment);

            cachedEnvironment = weakReference;
            return environment;
        }

        // The WeakReference itself is the lock object, and it stays valid because SetTarget
        // retargets it rather than replacing it.
        lock (cachedEnvironment)
        {
            // TryGetTarget returns false once the previous environment has been reclaimed; a fresh
            // one is built and stored in the same reference.
            if (!cachedEnvironment.TryGetTarget(out var environment))
            {
                environment = CreateEnvironment();
                cachedEnvironment.SetTarget(environment);
            }

            return environment;
        }
    }

    /// <summary>
    /// Each call creates a separate environment. One empty array and one IsEmptyList delegate are
    /// each bound under more than one name, so those names share the same instances.
    /// </summary>
    static LispEnvironment CreateEnvironment()
    {
        var environment = new LispEnvironment();
        // This single array instance is bound as a plain value under two different names further
        // down.
        var emptyList = Empty<object>.Array;

        // These two names are bound to the value true rather than to functions.
        environment[ResourceStrings.GetString(-1465056117)] = true;
        environment[ResourceStrings.GetString(-1465056241)] = true;
        // Casting to a delegate type chooses the DefineFunction overload and sets how a call
        // passes its arguments; this form receives the argument array together with the calling
        // environment.
        environment.DefineFunction(ResourceStrings.GetString(-1465056834), (Func<object[], LispEnvironment, object>)LispFunctions.GenerateSymbol);

        // This name is bound to a second resource string instead of a delegate, so what it does is
        // decided by that string and by DefineFunction, not by LispFunctions.
        environment.DefineFunction(ResourceStrings.GetString(-1465056847), ResourceStrings.GetString(-1465056862));
        // A Func<object[], object> receives every call argument in one array, so any check on the
        // number or type of arguments happens inside LispFunctions.
        environment.DefineFunction(ResourceStrings.GetString(-1465056740), (Func<object[], object>)LispFunctions.RaiseError);
        environment.DefineFunction(ResourceStrings.GetString(-1465056752), (Func<object[], object>)LispFunctions.And);
        environment.DefineFunction(ResourceStrings.GetString(-1465056762), (Func<object[], object>)LispFunctions.Or);
        environment.DefineFunction(ResourceStrings.GetString(-1465056707), (Func<object[], object>)LispFunctions.Not);
        environment.DefineFunction(ResourceStrings.GetString(-1465056717), (Func<object[], object>)LispFunctions.IsEqual);
        // Apply and Evaluate also receive the calling environment, so their work can use the
        // bindings of this environment.
        environment.DefineFunction(ResourceStrings.GetString(-1465056730), (Func<object[], LispEnvironment, object>)LispFunctions.Apply);
        environment.DefineFunction(ResourceStrings.GetString(-1465056550), (Func<object[], LispEnvironment, object>)LispFunctions.Evaluate);
        environment.DefineFunction(ResourceStrings.GetString(-1465056560), (Func<object[], object>)LispFunctions.ReturnNull);
        environment.DefineFunction(ResourceStrings.GetString(-1465056571), (Func<object[], object>)LispFunctions.IsNull);
        // The empty array is stored as a variable value, not as a function.
        environment[ResourceStrings.GetString(-1465056519)] = emptyList;
        // Kept in a local so that the very same delegate is registered as a function here and
        // assigned as a plain value under another name later.
        var isEmptyList = (Func<object, bool>)LispFunctions.IsEmptyList;
        environment.DefineFunction(ResourceStrings.GetString(-1465056530), isEmptyList);
        // Func<object, bool> takes exactly one fixed argument, unlike the array-based forms around
        // it.
        environment.DefineFunction(ResourceStrings.GetString(-1465056542), (Func<object, bool>)LispFunctions.IsAtom);
        environment.DefineFunction(ResourceStrings.GetString(-1465056618), (Func<object, bool>)LispFunctions.IsNonEmptyList);
        // Arithmetic and the comparisons below all take their operands as one array, so how many
        // operands they accept is up to LispFunctions.
        environment.DefineFunction(ResourceStrings.GetString(-1465056630), (Func<object[], object>)LispFunctions.Add);
        environment.DefineFunction(ResourceStrings.GetString(-1465056638), (Func<object[], object>)LispFunctions.Subtract);
        environment.DefineFunction(ResourceStrings.GetString(-1465056582), (Func<object[], object>)LispFunctions.Multiply);
        environment.DefineFunction(ResourceStrings.GetString(-1465056590), (Func<object[], object>)LispFunctions.Divide);
        environment.DefineFunction(ResourceStrings.GetString(-1465056598), (Func<object[], object>)LispFunctions.Remainder);
        // Two more names are defined from resource-string definitions between the arithmetic and
        // comparison built-ins.
        environment.DefineFunction(ResourceStrings.GetString(-1465056419), ResourceStrings.GetString(-1465056430));
        environment.DefineFunction(ResourceStrings.GetString(-1465056403), ResourceStrings.GetString(-1465056414));
        environment.DefineFunction(ResourceStrings.GetString(-1465056451), (Func<object[], object>)LispFunctions.LessThan);
        environment.DefineFunction(ResourceStrings.GetString(-1465056459), (Func<object[], object>)LispFunctions.LessThanOrEqual);
        environment.DefineFunction(ResourceStrings.GetString(-1465056467), (Func<object[], object>)LispFunctions.GreaterThan);
        environment.DefineFunction(ResourceStrings.GetString(-1465056476), (Func<object[], object>)LispFunctions.GreaterThanOrEqual);
        environment.DefineFunction(ResourceStrings.GetString(-1465056292), (Func<object[], object>)LispFunctions.NumericallyEqual);
        environment.DefineFunction(ResourceStrings.GetString(-1465056301), ResourceStrings.GetString(-1465056311));
        environment.DefineFunction(ResourceStrings.GetString(-1465056372), ResourceStrings.GetString(-1465056324));
        environment.DefineFunction(ResourceStrings.GetString(-1465054121), ResourceStrings.GetString(-1465054137));
        environment.DefineFunction(ResourceStrings.GetString(-1465054110), ResourceStrings.GetString(-1465054186));
        // The constant is stored as a double value, not as a zero-argument function.
        environment[ResourceStrings.GetString(-1465054159)] = Math.PI;

        // Trigonometric functions use the array form, so argument checks happen in LispFunctions.
        environment.DefineFunction(ResourceStrings.GetString(-1465054168), (Func<object[], object>)LispFunctions.Sine);
        environment.DefineFunction(ResourceStrings.GetString(-1465053986), (Func<object[], object>)LispFunctions.Cosine);
        environment.DefineFunction(ResourceStrings.GetString(-1465053996), (Func<object[], object>)LispFunctions.Tangent);
        environment.DefineFunction(ResourceStrings.GetString(-1465054006), (Func<object[], object>)LispFunctions.ArcTangent);

        // A second name for the shared empty array, again assigned through the indexer as a value.
        environment[ResourceStrings.GetString(-1465053953)] = emptyList;
        // The reused IsEmptyList delegate is assigned here through the indexer rather than through
        // DefineFunction, so this name holds the delegate as a value.
        environment[ResourceStrings.GetString(-1465053965)] = isEmptyList;

        environment.DefineFunction(ResourceStrings.GetString(-1465053978), ResourceStrings.GetString(-1465054053));
        // Cons takes exactly two fixed arguments, unlike the list accessors that follow.
        environment.DefineFunction(ResourceStrings.GetString(-1465054018), (Func<object, object, object>)LispFunctions.Cons);
        // The accessors from here on each take an argument array; several others in between are
        // bound to resource-string definitions instead of delegates.
        environment.DefineFunction(ResourceStrings.GetString(-1465054029), (Func<object[], object>)LispFunctions.First);
        environment.DefineFunction(ResourceStrings.GetString(-1465054039), (Func<object[], object>)LispFunctions.Rest);
        environment.DefineFunction(ResourceStrings.GetString(-1465053857), (Func<object[], object>)LispFunctions.FirstOfFirst);
        environment.DefineFunction(ResourceStrings.GetString(-1465053868), ResourceStrings.GetString(-1465053879));
        environment.DefineFunction(ResourceStrings.GetString(-1465053928), ResourceStrings.GetString(-1465053939));
        environment.DefineFunction(ResourceStrings.GetString(-1465053732), (Func<object[], object>)LispFunctions.RestOfRest);
        environment.DefineFunction(ResourceStrings.GetString(-1465053743), (Func<object[], object>)LispFunctions.FirstOfFirstOfFirst);
        environment.DefineFunction(ResourceStrings.GetString(-1465053755), ResourceStrings.GetString(-1465053703));
        environment.DefineFunction(ResourceStrings.GetString(-1465053818), ResourceStrings.GetString(-1465053766));
        environment.DefineFunction(ResourceStrings.GetString(-1465053625), ResourceStrings.GetString(-1465053573));
        environment.DefineFunction(ResourceStrings.GetString(-1465053688), ResourceStrings.GetString(-1465053636));
        environment.DefineFunction(ResourceStrings.GetString(-1465053495), ResourceStrings.GetString(-1465053443));
        environment.DefineFunction(ResourceStrings.GetString(-1465053558), ResourceStrings.GetString(-1465053506));
        environment.DefineFunction(ResourceStrings.GetString(-1465053365), (Func<object[], object>)LispFunctions.RestOfRestOfRest);
        environment.DefineFunction(ResourceStrings.GetString(-1465053313), (Func<object[], object>)LispFunctions.FirstOfFirstOfFirstOfFirst);
        environment.DefineFunction(ResourceStrings.GetString(-1465053326), (Func<object[], object>)LispFunctions.RestOfRestOfRestOfRest);
        environment.DefineFunction(ResourceStrings.GetString(-1465053339), (Func<object[], object>)LispFunctions.ReturnSingle);
        environment.DefineFunction(ResourceStrings.GetString(-1465053416), ResourceStrings.GetString(-1465053428));
        environment.DefineFunction(ResourceStrings.GetString(-1465053401), ResourceStrings.GetString(-1465053220));
        // RemoveDuplicates takes three fixed parameters: a sequence, a two-argument equality
        // predicate and a one-argument delegate.
        environment.DefineFunction(ResourceStrings.GetString(-1465053193), (Func<IEnumerable<object>, Func<object, object, bool>, Func<object, object>, IEnumerable<object>>)LispFunctions.RemoveDuplicates);
        // FindFirstDuplicate adds a fourth parameter, a delegate that takes no arguments.
        environment.DefineFunction(ResourceStrings.GetString(-1465053281), (Func<IEnumerable<object>, Func<object, object, bool>, Func<object, object>, Func<object>, object>)LispFunctions.FindFirstDuplicate);
        environment.DefineFunction(ResourceStrings.GetString(-1465053304), ResourceStrings.GetString(-1465053253));
        // String concatenation takes its parts as one array.
        environment.DefineFunction(ResourceStrings.GetString(-1465054990), (Func<object[], object>)LispFunctions.ConcatenateStrings);
        environment.DefineFunction(ResourceStrings.GetString(-1465055074), ResourceStrings.GetString(-1465055085));
        environment.DefineFunction(ResourceStrings.GetString(-1465054912), ResourceStrings.GetString(-1465054861));
        environment.DefineFunction(ResourceStrings.GetString(-1465054944), ResourceStrings.GetString(-1465054762));
        environment.DefineFunction(ResourceStrings.GetString(-1465054484), ResourceStrings.GetString(-1465054495));
        environment.DefineFunction(ResourceStrings.GetString(-1465054454), ResourceStrings.GetString(-1465054403));
        environment.DefineFunction(ResourceStrings.GetString(-1465052104), ResourceStrings.GetString(-1465052115));
        // Every output built-in from here to the end receives the calling environment along with
        // its arguments.
        environment.DefineFunction(ResourceStrings.GetString(-1465051673), (Func<object[], LispEnvironment, object>)LispFunctions.WriteValue);
        environment.DefineFunction(ResourceStrings.GetString(-1465051749), (Func<object[], LispEnvironment, object>)LispFunctions.WriteValueLine);
        environment.DefineFunction(ResourceStrings.GetString(-1465051763), (Func<object[], LispEnvironment, object>)LispFunctions.PrintValue);
        environment.DefineFunction(ResourceStrings.GetString(-1465051713), (Func<object[], LispEnvironment, object>)LispFunctions.PrintValueLine);
        environment.DefineFunction(ResourceStrings.GetString(-1465051729), (Func<object[], LispEnvironment, object>)LispFunctions.WriteNewline);

        // The environment is returned fully populated; callers get it only after every binding
        // above is in place.
        return environment;
    }
}
