/*
 * Shared protocol definitions for a PC-to-bus link: size constants, exception types for failed
 * sends and receives, marker bytes, command codes, and packed struct layouts for command payloads.
 * Every struct uses sequential layout with Pack = 1, so fields sit back to back with no padding.
 * That lets each struct be marshalled straight to or from a byte buffer whose size is the sum of
 * its field sizes. The exceptions add no fields of their own and carry only an optional message.
 */
using System;
using System.Net.Sockets;

using System.Runtime.InteropServices;

namespace RalraLor
{
    static class Defs
    {
        /// <summary>
        /// Sets the size of the fixed version buffer in cmd_info_t, so changing it changes that
        /// struct's size and the offsets of the fields after it.
        /// </summary>
        public const int VERSION_LENGTH = 6;
        /// <summary>
        /// cmd_message_t reserves one byte more than this, so its message buffer is 65 bytes and
        /// the whole struct is 66.
        /// </summary>
        public const int MESSAGE_LENGTH = 64;

        public class CommandExceptionReceiveTimeout : Exception
        {
            public CommandExceptionReceiveTimeout()
            { }
            public CommandExceptionReceiveTimeout(string message) : base(message) { }
        }
        public class CommandExceptionReceiveDataError : Exception
        {
            public CommandExceptionReceiveDataError()
            { }
            public CommandExceptionReceiveDataError(string message) : base(message) { }
        }
        public class CommandExceptionReceiveDataEmpty : Exception
        {
            public CommandExceptionReceiveDataEmpty()
            { }
            public CommandExceptionReceiveDataEmpty(string message) : base(message) { }
        }
        public class CommandExceptionReceiveDataTimeout : Exception
        {
            public CommandExceptionReceiveDataTimeout()
            { }
            public CommandExceptionReceiveDataTimeout(string message) : base(message) { }
        }
        public class CommandExceptionSendError : Exception
        {
            public CommandExceptionSendError()
            { }
            public CommandExceptionSendError(string message) : base(message) { }
        }

        // Protocol definitions

        public enum BusByte
        {
            /// <summary>
            /// The underlying enum type is int, so these values must be cast to byte before they
            /// are written into a byte stream.
            /// </summary>
            LINK_MARKER = 0x33,
            TO_PC_MARKER = 0x66,
            FROM_PC_MARKER = 0x55,
            EOT_MARKER = 0xAA
        }

        public enum Cmds
        {
            /// <summary>
            /// Each value is the character code of its letter, for example 's' is 0x73, which fits
            /// the one-byte cmd field of cmd_head_t once cast.
            /// </summary>
            CMD_MEM_SET = 's',
            CMD_MEM_GET = 'g',
            CMD_MEM_MOVE = 'm',
            CMD_MEM_CHK = 'c',
            CMD_ERASE_CODE = 'e',
            CMD_BROADSHOUT_START = 'b',
            CMD_DO_SHOUT = 'd',
            CMD_VERBOSITY = 'v',
            CMD_INFO = 'i',
            CMD_JMP_MAIN = 'j',
            CMD_MESSAGE = 't',
            CMD_BUS_BLOCK = 'k'
        }
        public enum MessageType
        {
            Info,
            Debug,
            Warninig,
            Error
        }

        public enum ReadStaus
        {
            READ_IDLE,
            READ_WAITING,
            READ_READING
        }

        /// <summary>
        /// With Pack = 1, memmap_t takes 4 + 4 + 1 = 9 bytes, so memconf_t takes 27.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct memconf_t
        {
            public memmap_t code;
            public memmap_t ram;
            public memmap_t data;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct memmap_t
        {
            public UInt32 addr;
            public UInt32 len;
            public byte type;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_head_t
        {
            /// <summary>
            /// The header is 4 + 2 + 1 = 7 bytes, and marshalling writes the multi-byte fields in
            /// the host's native byte order.
            /// </summary>
            public UInt32 addr;
            public UInt16 port;
            public byte cmd;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct cmd_info_t
        {
            public byte type;
            public memconf_t memory;
            public fixed byte version[VERSION_LENGTH];
            public UInt32 id;
            public byte bl_version;
            public UInt16 max_data_len;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_jump_main_t
        {
            public byte dummy;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_mem_chk_t
        {
            public UInt32 addr;
            public UInt32 len;
            /// <summary>
            /// The struct is 4 + 4 + 1 = 9 bytes, with the single checksum byte last.
            /// </summary>
            public byte checksum;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_mem_get_t
        {
            public UInt32 addr;
            public UInt32 len;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_mem_move_t
        {
            public UInt32 addr_dst;
            public UInt32 addr_src;
            public UInt32 len;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_mem_set_t
        {
            public UInt32 addr;
            public UInt32 len;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_verbosity_t
        {
            public byte should_be_verbose;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_erase_code_t
        {
            public UInt32 addr;
            public UInt32 len;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_broadshout_start_t
        {
            /// <summary>
            /// The fields are declared in order, so this payload is 2 + 1 = 3 bytes.
            /// </summary>
            public UInt16 broadshout_length_in_ticks;
            public byte cycle_length_in_ticks;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_do_shout_t
        {
            public UInt32 parent;
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct cmd_message_t
        {
            public byte type;
            public fixed byte message[MESSAGE_LENGTH+1];
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct cmd_bus_block_t
        {
            /// <summary>
            /// The payload is two single bytes and has no padding.
            /// </summary>
            public byte bus_id;
            public byte block;
        }
    }
}
