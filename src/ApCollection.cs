/*
 * Covers an inclusive range of integer positions taken from an AssemblyContext, and its enumerator
 * steps through them, turning each into an ap.
 */
using System.Collections.Generic;

internal readonly partial struct ApCollection :
    IReadOnlyCollection<ap>
{
    internal ApCollection(AssemblyContext context)
    {
        mma = context;
        // Starting at 1 makes Count equal jej, so a jej of 0 gives an empty range.
        mmb = 1;
        mmc = context.Imports.jej;
    }

    internal ApCollection(AssemblyContext context, AttributeReference reference)
    {
        mma = context;
        context.soc(reference, out mmb, out mmc);
    }

    /// <summary>
    /// Both ends count: start 3 and end 5 give 3.
    /// </summary>
    public int Count => mmc - mmb + 1;

    public partial struct ApEnumerator :
        IEnumerator<ap>
    {
        internal ApEnumerator(AssemblyContext context, int start, int end)
        {
            mme = context;
            // Begins one below start so the first MoveNext lands on start itself.
            mmg = start - 1;
            mmf = end;
        }

        public ap Current
        {
            get
            {
                return
                    mme.aaot() ?
                    mmh() :
                    ap.def((int)(mmg & 0xFFFFFF));
            }
        }

        public bool MoveNext()
        {
            if (mmg >= mmf)
            {
                mmg = 0x1000000;
                return false;
            }

            mmg++;
            return true;
        }
    }
}
