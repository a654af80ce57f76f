/*
 * Activation patterns, each sketched by its trailing comment in backticks and dots.
 */
using System;

namespace XBEliteWPF.Enums
{
    public enum ActivatorType
    {
        Single, // single `
        Long,   // `.....`
        Double, // ``
        Triple, // ```
        Start,  // .`
        Release //  `.
    }
}
