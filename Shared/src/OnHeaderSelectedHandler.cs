/*
 * Declares a global delegate for a header selection, carrying its architect, the chosen header and
 * a start-new flag.
 */
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Headers.Base;

public delegate void OnHeaderSelectedHandler(HeaderArchitect architect, Header selected, bool startNew);
