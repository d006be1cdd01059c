/*
 * Two global debug switches, both off by default, settable from anywhere.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    public class ModelDebug
    {
        public static bool ParamR = false;
        public static bool ParamW = false;
    }
}
