/*
 * Holds one firmware entry from the device catalogue, as filled in by DeviceXML.GetFirmwareFiles.
 * Equality and hashing use only path, so two entries with the same path count as equal even when
 * version or summary differ. Path must be non-null before Equals or GetHashCode is called.
 */
using System;

namespace RalraLor
{
    class FirmwareFile
    {
        public DevType devType;
        public string path;
        public string version;
        public string summary;
        public string changes;

        public override string ToString()
        {
            // Produces text such as summary - changes (version), for example Bootloader - fixes
            // (1.2).
            return summary + " - " + changes + " (" + version + ")";
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            FirmwareFile other = obj as FirmwareFile;
            if (other == null)
                return false;

            return path.Equals(other.path);
        }

        public override int GetHashCode()
        {
            return path.GetHashCode();
        }
    }
}
