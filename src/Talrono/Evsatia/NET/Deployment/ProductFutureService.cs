/*
 * Works out the future-features state once, on first use. DetermineState reads the EAZ_FUTURE
 * environment variable first, matching "off", "on" or "disabled" in any case. If the variable is
 * unset or holds another value, on Windows it reads the int value "On" under
 * HKCU\SOFTWARE\Evsatia.NET\Future. A missing variable together with a missing key or a non-int
 * value gives Enabled. The result lives in a static EvaluateOnce, so every instance, including
 * Default, reports the same state. IsEnabled is true only when the state is Enabled.
 */
namespace Talrono.Evsatia.NET.Deployment
{
    using Talrono.FX.Threading;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel.Composition;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The product future service.
    /// </summary>
    public sealed class ProductFutureService : IProductFutureService
    {
        public ProductFutureService()
        {
        }

        /// <summary>
        /// Default returns this shared instance, but since the state is static, any separately
        /// constructed instance reports the same value.
        /// </summary>
        static readonly IProductFutureService LazyDefault = new ProductFutureService();

        /// <summary>
        /// Gets the product future service singleton.
        /// </summary>
        [Export]
        public static IProductFutureService Default => LazyDefault;

        /// <summary>
        /// Specifies whether future features are enabled.
        /// </summary>
        static EvaluateOnce<ProductFutureState> s_State = new(DetermineState);

        /// <summary>
        /// Determines whether the future features of the tool chain are enabled.
        /// </summary>
        public bool IsEnabled => State == ProductFutureState.Enabled;

        /// <summary>
        /// Gets the future services state.
        /// </summary>
        public ProductFutureState State => s_State.Value;

        static ProductFutureState DetermineState()
        {
            var state = QueryFutureServicesStateFromEnvironment();
            // A recognized environment value decides the state, and the registry is not consulted.
            if (state is not null)
                return state.GetValueOrDefault();

            // When the registry gives no answer either, future features default to Enabled.
            return QueryFutureServicesStateFromRegistry() ?? ProductFutureState.Enabled;
        }

        static ProductFutureState? QueryFutureServicesStateFromEnvironment()
        {
            var s = Environment.GetEnvironmentVariable("EAZ_FUTURE");
            if (s == null)
                return default;

            if (s.Equals("off", StringComparison.OrdinalIgnoreCase))
                return ProductFutureState.Off;
            if (s.Equals("on", StringComparison.OrdinalIgnoreCase))
                return ProductFutureState.Enabled;
            if (s.Equals("disabled", StringComparison.OrdinalIgnoreCase))
                return ProductFutureState.Disabled;

            // Values such as "1" or "true" are not recognized and fall through to the registry
            // check.
            return default;
        }

        static ProductFutureState? QueryFutureServicesStateFromRegistry()
        {
            // Off Windows only the environment variable can change the default.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return QueryFutureServicesStateFromRegistryCore();

            return default;
        }

        static ProductFutureState? QueryFutureServicesStateFromRegistryCore()
        {
            // Only the current user's hive is read, and the key is disposed when the method
            // returns.
            using var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evsatia.NET\Future");
            // A missing key gives null, so the caller's default applies.
            if (key is null)
                return default;

            var value = key.GetValue("On");
            // Only an int value counts; a string "1", for example, is ignored.
            if (value is not int num)
                return default;

            // The values 0, 1 and 2 map to Off, Enabled and Disabled in the same order as the
            // enum.
            return num switch
            {
                0 => ProductFutureState.Off,
                1 => ProductFutureState.Enabled,
                2 => ProductFutureState.Disabled,
                _ => default
            };
        }
    }
}
