/*
 * Callback signature that returns string values for a sender and request arguments.
 */
using System.Collections.Generic;

delegate IEnumerable<string> ValuesProvider(object sender, ValuesRequestEventArgs e);
