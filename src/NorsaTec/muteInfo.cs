/*
 * Plain record of a user name, a last status and a DateTime.
 */
using System;

namespace NorsaTec
{
    public class muteInfo
    {
        public string userName;
        public string lastStatus;
        public DateTime muteDate;
    }
}
