/*
 * Serializable license request that carries a cUserInfo object, the request date, a public key as
 * raw bytes and the eLicProgs target program.
 */
using sybeTec_Classes.lic;

using System;

namespace sybeTec_Classes.lic
{
    [Serializable]
    public class cLicRequest
    {
        public cUserInfo UserInfo { set; get; }
        public DateTime RequestDate { set; get; }
        public byte[] PublicKey { set; get; }
        public eLicProgs LicProg { set; get; }

    }
}
