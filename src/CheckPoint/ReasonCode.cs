/*
 * Turns reason codes from two sources into one shape: setFromDalvilia copies id, name and type and
 * marks system codes, and setFromCS copies code and text and sets the type to "Return".
 */
using Newtonsoft.Json;

namespace CheckPoint
{
    public class ReasonCode
    {
        public string reasonCode;
        public string reasonName;
        public string reasonType;
        public bool isSystemCode = false;

        public void setFromDalvilia(DalviliaReasonCode code)
        {
            this.reasonCode = code.id;
            this.reasonName = code.name;
            this.reasonType = code.type_id;

            // Only the value 1 sets the flag; any other value leaves it as it was, which is false
            // unless set earlier.
            if (code.is_systemic == 1)
                this.isSystemCode = true;
        }

        public void setFromCS(CSReasonCode code)
        {
            this.reasonCode = code.Kode;
            this.reasonName = code.Tekst;
            this.reasonType = "Return";
        }
    }


    public class CSReasonCode
    {
        public string Tekst;
        public string Kode;

        public CSReasonCode() { }
    }

    public class DalviliaReasonCode
    {
        public string name;
        public string type_id;
        public int is_systemic;
        public string id;
    }
}
