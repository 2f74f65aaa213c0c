/*
 * Defines a response packet with a string id and a static class holding a constant version string.
 */
using System;

namespace Unity3DRavenCS
{ 
    public struct ResponsePacket
    {
        public string id;
    }

    public static class Version
    {
        public const string VERSION = "0.0.0";
    }
}
