/*
 * Parses a hexadecimal application id into a 64-bit value and formats it back as 16 uppercase hex
 * digits. For example, "1A" becomes 000000000000001A.
 */
using UnityEngine;

namespace nn
{
    public struct ApplicationId
    {
        public ulong value;

        public ApplicationId(string idHex)
        {
            this.value = System.Convert.ToUInt64(idHex, 16);
        }

        public override string ToString()
        {
            return string.Format("{0,0:X16}", value);
        }
    }
}


public class SwitchNativeCalls : MonoBehaviour
{
}
