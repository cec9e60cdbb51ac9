/*
 * Binds FemaleBB to the body type def of that name once defs load.
 */
using RimWorld;

namespace BBBodySupport
{
    [DefOf]
    public static class BBBodyTypeSupportDefof
    {
        public static BodyTypeDef FemaleBB;

        static BBBodyTypeSupportDefof()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(BBBodyTypeSupportDefof));
        }
    }
}
