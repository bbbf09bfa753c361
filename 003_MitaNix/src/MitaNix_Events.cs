using System;
using System.Runtime.InteropServices;

namespace MitaNix
{
    /// <summary>
    /// The COM event interface of MitaNix_Class. No events are raised, so it declares none.
    /// </summary>
    [Guid("83949856-C4FD-4A53-8528-0ED19F41A712")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MitaNix_Events
    {
    }

    /// <summary>
    /// One cached account: its lower-cased name and its id.
    /// </summary>
    public class ACCOUNT_RECORD_CACHE
    {
        public string strAccountName;
        public string strAccountId;
    }
}
