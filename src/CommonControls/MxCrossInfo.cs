/*
 * Shared, immutable descriptors for a cross sign plus flags. Get returns one cached instance per
 * (sign, flags) pair, creating it under a lock on first request. Each instance exposes a display
 * string and flag-based queries.
 */
using CommonClasses;

namespace CommonControls
{
    public class MxCrossInfo
    {
        private static readonly MyDictionary<(MxCrossSign, MxCrossFlag), MxCrossInfo> m_Cache = new MyDictionary<(MxCrossSign, MxCrossFlag), MxCrossInfo>();

        public readonly MxCrossSign m_Sign;
        public readonly MxCrossFlag m_Flags;
        public readonly string m_SignStr;

        private MxCrossInfo(MxCrossSign Sign, MxCrossFlag Flags)
        {
            m_Sign = Sign;
            m_Flags = Flags;
            // X, I, E, M and Z display as their own name, Spec as *, Unknown and Error as ?, and
            // every other sign as empty text.
            m_SignStr = _GetSignStr(Sign);
        }

        private static string _GetSignStr(MxCrossSign Sign)
        {
            switch (Sign)
            {
                case MxCrossSign.X:
                case MxCrossSign.I:
                case MxCrossSign.E:
                case MxCrossSign.M:
                case MxCrossSign.Z:
                    return Sign.ToString();
                case MxCrossSign.Spec:
                    return "*";
                case MxCrossSign.Unknown:
                case MxCrossSign.Error:
                    return "?";
                default:
                    return string.Empty;
            }
        }

        public static MxCrossInfo Get(MxCrossSign Sign, MxCrossFlag Flags)
        {
            // The lock makes lookup and insert one step, so concurrent callers asking for the same
            // pair get the same instance.
            lock (m_Cache)
            {
                if (!m_Cache.TryGetValue((Sign, Flags), out MxCrossInfo info))
                {
                    info = new MxCrossInfo(Sign, Flags);
                    m_Cache.Add((Sign, Flags), info);
                }
                return info;
            }
        }

        public static MxCrossInfo Get(MxCrossSign Sign)
        {
            return Get(Sign, MxCrossFlag.None);
        }

        private bool IsFlagSet(MxCrossFlag Mask)
        {
            // All bits of Mask must be set, so a zero mask is always true.
            return (m_Flags & Mask) == Mask;
        }

        public bool p_IsSet
        {
            get { return IsFlagSet(MxCrossFlag.Set); }
        }

        public bool p_IsChangeable
        {
            get { return IsFlagSet(MxCrossFlag.Changeable); }
        }

        public bool p_IsValid
        {
            get
            {
                // Only Error, OutOfRange and NoSuiting depend on the Valid flag; every other sign
                // is valid regardless of flags.
                switch (m_Sign)
                {
                    case MxCrossSign.Error:
                    case MxCrossSign.OutOfRange:
                    case MxCrossSign.NoSuiting:
                        return IsFlagSet(MxCrossFlag.Valid);
                }
                return true;
            }
        }
    }
}
