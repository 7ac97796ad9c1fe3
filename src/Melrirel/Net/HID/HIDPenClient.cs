/*
 * Drives a pen through a serial-port dongle: it opens the port, handshakes with the dongle, and
 * once the dongle reports the pen connected it binds to the pen controller and sends the pen a
 * connect request. Frames are built as STX, command, length, payload and ETX, with inner bytes
 * passed through Escape. A background thread started by ConnectDongle reads frames and hands each
 * to ParsePacket. ParsePacket answers the dongle's handshake frames and strips the dongle wrapper
 * off pen frames before passing them to PenController.OnDataReceived. Outgoing pen packets go
 * through Send, which wraps a framed pen packet in a SEND_TO_PEN_REQUEST frame. The serialPort
 * property is shared by the listener, every send path and DisconnectDongle, which sets it to null.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Agent.Models;

using Melrirel.Net.Support;
using Agent.Agents;
using System.Windows.Forms;
using Melrirel.Net.Bluetooth;
using System.Dynamic;

namespace Melrirel.Net.HID
{
    public class HIDPenClient : IPenClient, IDongleClient
    {
        /// <summary>
        /// Frame markers and byte offsets within a received frame: index 1 is the command, and
        /// index 2 is either the result byte of a response or the first length byte, so
        /// PK_POS_RESULT and PK_POS_LENG1 share a value.
        /// </summary>
        public class Const
        {
            public const byte PK_STX = 0xc0;
            public const byte PK_ETX = 0xc1;
            /// <summary>
            /// DLE introduces an escaped byte; Escape turns c0, c1 and 7d into 7d e0, 7d e1 and 7d
            /// 5d.
            /// </summary>
            public const byte PK_DLE = 0x7d;
            public const int PK_POS_CMD = 1;
            public const int PK_POS_RESULT = 2;
            public const int PK_POS_LENG1 = 2;
            public const int PK_POS_LENG2 = 3;
            public const int PK_HEADER_SIZE = 3;
        }

        /// <summary>
        /// Command bytes of the pen protocol carried inside dongle frames; for every request
        /// listed, the response value is the request with bit 0x80 set, e.g. 0x04 to 0x84.
        /// </summary>
        public enum Cmd
        {
            VERSION_REQUEST = 0x01,
            VERSION_RESPONSE = 0x81,
            PASSWORD_REQUEST = 0x02,
            PASSWORD_RESPONSE = 0x82,
            PASSWORD_CHANGE_REQUEST = 0x03,
            PASSWORD_CHANGE_RESPONSE = 0x83,
            SETTING_INFO_REQUEST = 0x04,
            SETTING_INFO_RESPONSE = 0x84,
            LOW_BATTERY_EVENT = 0x61,
            SHUTDOWN_EVENT = 0x62,
            SETTING_CHANGE_REQUEST = 0x05,
            SETTING_CHANGE_RESPONSE = 0x85,
            ONLINE_DATA_REQUEST = 0x11,
            ONLINE_DATA_RESPONSE = 0x91,
            ONLINE_PEN_UPDOWN_EVENT = 0x63,
            ONLINE_PAPER_INFO_EVENT = 0x64,
            ONLINE_PEN_DOT_EVENT = 0x65,
            ONLINE_PEN_ERROR_EVENT = 0x68,
            ONLINE_NEW_PEN_DOWN_EVENT = 0x69,
            ONLINE_NEW_PEN_UP_EVENT = 0x6a,
            ONLINE_NEW_PAPER_INFO_EVENT = 0x6b,
            ONLINE_NEW_PEN_DOT_EVENT = 0x6c,
            ONLINE_NEW_PEN_ERROR_EVENT = 0x6d,
            ONLINE_ENCRYPTION_PAPER_INFO_EVENT = 0x6e,
            ONLINE_ENCRYPTION_PEN_DOT_EVENT = 0x6f,
            OFFLINE_NOTE_LIST_REQUEST = 0x21,
            OFFLINE_NOTE_LIST_RESPONSE = 0xa1,
            OFFLINE_PAGE_LIST_REQUEST = 0x22,
            OFFLINE_PAGE_LIST_RESPONSE = 0xa2,
            OFFLINE_DATA_REQUEST = 0x23,
            OFFLINE_DATA_RESPONSE = 0xa3,
            OFFLINE_PACKET_REQUEST = 0x24,
            OFFLINE_PACKET_RESPONSE = 0xa4,
            OFFLINE_DATA_DELETE_REQUEST = 0x25,
            OFFLINE_DATA_DELETE_RESPONSE = 0xa5,
            FIRMWARE_UPLOAD_REQUEST = 0x31,
            FIRMWARE_UPLOAD_RESPONSE = 0xb1,
            FIRMWARE_PACKET_REQUEST = 0x32,
            FIRMWARE_PACKET_RESPONSE = 0xb2,
            PEN_PROFILE_REQUEST = 0x41,
            PEN_PROFILE_RESPONSE = 0xc1,
            AES_KEY_REQUEST = 0x76,
            AES_KEY_RESPONSE = 0xf6,
            PDS_COMMAND_EVENT = 0x73
        }

        /// <summary>
        /// Command bytes of the dongle's own frames, read at index 1 of a received frame by
        /// ParsePacket and SplitData.
        /// </summary>
        public enum CmdDongle
        {
            CONNECT_REQUEST = 0x01,
            CONNECT_RESPONSE = 0x81,
            SEND_TO_PEN_REQUEST = 0x2d,
            SEND_TO_PEN_RESPONSE = 0xAD,
            FROM_PEN_EVENT = 0x2E,
            FROM_PEN_EVENT_RESPONSE = 0xAE,
            PEN_DOT_EVENT = 0xBF,
            PEN_CONNECTION_INFO_REQUEST = 0x03,
            PEN_CONNECTION_INFO_RESPONSE = 0x83,
            PEN_CONNECTED_EVENT = 0xB3,
            PEN_DISCONNECTED_EVENT = 0xB4,
            SETUP_CALIBRATION_REQUEST = 0x28,
            SETUP_CALIBRATION_RESPONSE = 0xA8,
            SET_CALIBRATION_MODE_REQUEST = 0x26,
            SET_CALIBRATION_MODE_RESPONSE = 0xA4,
            EXIT_CALIBRATION_MODE_REQUEST = 0x27,
            EXIT_CALIBRATION_MODE_RESPONSE = 0xA5,
        }

        /// <summary>
        /// Set by bind and cleared by Unbind; while it is true, bind returns false without touching
        /// the controller.
        /// </summary>
        public Boolean isBind { get; internal set; }
        /// <summary>
        /// Set true by Connect and false by Disconnect.
        /// </summary>
        public Boolean Alive { get; internal set; }
        public string portName { get; set; }

        /// <summary>
        /// Shared by the listener thread and every send path; null means no dongle is open, and
        /// because each write uses ?. a send with no open port writes nothing.
        /// </summary>
        public SerialPort serialPort { get; set; }

        public string version { get; set; }

        public int bezierCount { get; set; }

        public string Name { get; set; }
        public IPenController PenController { get; set; }
        public HIDPenClient(IPenController penCtrl)
        {
            this.PenController = penCtrl;
            this.portName = "";
            this.serialPort = null;
            this.version = "";

            this.bezierCount = 0;
        }


        public void Read()
        {

        }

        public void Write(byte[] data)
        {
            
        }

        /// <summary>
        /// Attaches this client to the controller as its pen client using protocol V2; a second
        /// call while bound returns false and changes nothing.
        /// </summary>
        public bool bind()
        {
            if (isBind)
                return false;
            
            PenController.PenClient = this;
            PenController.Protocol = Protocols.V2;
            isBind = true;
            return true;
        }

        public async Task Unbind()
        {

            this.isBind = false;
        }

        /// <summary>
        /// Called from ParsePacket once the dongle reports the pen connected. It ignores bind's
        /// result, so a repeat call still sends the request. It then builds a pen-protocol frame
        /// with command byte 0x01 and hands it to Send for wrapping.
        /// </summary>
        public void Connect()
        {
            bind();
            this.Alive = true;

            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ByteUtil packet = new ByteUtil(Escape);
            // Field widths 16 + 1 + 1 + 16 + 8 add up to the 42 given as the length.
            packet.Put(Const.PK_STX, false)
                .Put((byte)CmdDongle.CONNECT_REQUEST)	// cmd = 0x01,
                .PutShort(42)	// length = 42
                .PutNull(16)	// uuid = null;
                .Put((byte)0x12)	// Window
                .Put((byte)0x01)	// Window
                .Put(Encoding.UTF8.GetBytes(appVersion), 16)	// appname
                .Put(Encoding.UTF8.GetBytes("2.18"), 8)	// os version
                .Put(Const.PK_ETX, false);
            Send(packet.ToArray());
        }

        public void Disconnect()
        {
            this.Alive = false;
        }

        /// <summary>
        /// Zero-length SET_CALIBRATION_MODE_REQUEST frame; ParsePacket ignores the dongle's reply
        /// to it, as it does for the exit and setup calibration replies.
        /// </summary>
        public void SetCalibrationStart()
        {
            ByteUtil packet = new ByteUtil(Escape);
            packet.Put(Const.PK_STX, false)
                .Put((byte)CmdDongle.SET_CALIBRATION_MODE_REQUEST)
                .PutShort(0)
                .Put(Const.PK_ETX, false);

            serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
            Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
        }

        public void SetCalibrationEnd()
        {
            ByteUtil packet = new ByteUtil(Escape);
            packet.Put(Const.PK_STX, false)
                .Put((byte)CmdDongle.EXIT_CALIBRATION_MODE_REQUEST)
                .PutShort(0)
                .Put(Const.PK_ETX, false);

            serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
            Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
        }

        /// <summary>
        /// Sends SETUP_CALIBRATION_REQUEST with a 44-byte payload. A null dots array sends 44 zero
        /// bytes as a reset. Otherwise dots needs at least four entries, and only the first dot's
        /// section, owner, note and page are sent.
        /// </summary>
        public void SetCalibration(CDot[] dots)
        {
            if (dots == null)
            {
                ByteUtil reset = new ByteUtil(Escape);
                reset.Put(Const.PK_STX, false)
                    .Put((byte)CmdDongle.SETUP_CALIBRATION_REQUEST)
                    .PutShort(44)
                    .PutNull(44)
                    .Put(Const.PK_ETX, false);
                serialPort?.Write(reset.ToArray(), 0, reset.ToArray().Length);
                Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(reset.ToArray()) + ")");
                return;
            }

            // Section goes in the top byte and Owner in the low bits; e.g. Section 3 and Owner 27
            // give 0x0300001B, which GetBytes emits in host byte order (1B 00 00 03 on
            // little-endian hosts).
            int sectionOwner = (dots[0].Section << 24) | (dots[0].Owner);
            byte[] temp = BitConverter.GetBytes(sectionOwner);
            ByteUtil packet = new ByteUtil(Escape);
            // Four section/owner bytes, then note, page and eight coordinates at 4 bytes each,
            // make the 44 in the length. Coordinates are scaled by 100 and truncated, so X 12.345
            // becomes 1234.
            packet.Put(Const.PK_STX, false)
                .Put((byte)CmdDongle.SETUP_CALIBRATION_REQUEST)
                .PutShort(44)
                .Put(temp[0])
                .Put(temp[1])
                .Put(temp[2])
                .Put(temp[3])
                .PutInt(dots[0].Note)
                .PutInt(dots[0].Page)
                .PutInt((int)(dots[0].X * 100))
                .PutInt((int)(dots[0].Y * 100))
                .PutInt((int)(dots[1].X * 100))
                .PutInt((int)(dots[1].Y * 100))
                .PutInt((int)(dots[2].X * 100))
                .PutInt((int)(dots[2].Y * 100))
                .PutInt((int)(dots[3].X * 100))
                .PutInt((int)(dots[3].Y * 100))
                .Put(Const.PK_ETX, false);

            serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
            Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
        }

        /// <summary>
        /// Byte stuffing for ByteUtil. A marker byte becomes DLE plus the byte XOR 0x20, e.g. c1
        /// becomes 7d e1, so an ETX inside a payload can't end a frame early. All other bytes pass
        /// through unchanged.
        /// </summary>
        private byte[] Escape(byte input)
        {
            if (input == Const.PK_STX || input == Const.PK_ETX || input == Const.PK_DLE)
                return new byte[] { Const.PK_DLE, (byte)(input ^ 0x20) };
            else
                return new byte[] { input };
        }

        /// <summary>
        /// Reverses Escape for STX and ETX only: DLE followed by e0 or e1 becomes c0 or c1. Any
        /// other byte, including a DLE before a different value, is copied as is. The loop bound
        /// keeps input[i + 1] in range.
        /// </summary>
        private byte[] Unescape(byte[] input)
        {
            var ret = new ByteUtil(null);
            for (int i = 0; i < input.Length - 1; i++)
            {
                if (input[i] == Const.PK_DLE)
                {
                    if (input[i + 1] == 0xe0 || input[i + 1] == 0xe1)
                    {
                        ret.Put((byte)(input[i + 1] ^ 0x20));
                        i++;
                        continue;
                    }
                }
                ret.Put(input[i]);
            }
            return ret.ToArray();
        }
        /// <summary>
        /// Opens the port only when none is open, then sends the dongle CONNECT_REQUEST and starts
        /// the listener, returning true. It returns false when a port already exists or when any
        /// step throws; in the throwing case DisconnectDongle closes and clears what was opened.
        /// </summary>
        public bool ConnectDongle(string portName)
        {
            this.portName = portName;

            if (serialPort == null)
            {
                try
                {
                    // 115200 baud, 8 data bits, no parity. The 10 s ReadTimeout bounds each
                    // ReadByte in the listener; a timeout while reading the rest of a frame throws
                    // to the listener's outer catch and ends it.
                    serialPort = new SerialPort(portName)
                    {
                        DataBits = 8,
                        Parity = Parity.None,
                        Encoding = Encoding.ASCII,
                        WriteBufferSize = 1024,
                        ReadBufferSize = 1024,
                        BaudRate = 115200,                                // baudRate
                        ReadTimeout = 10000,
                        WriteTimeout = 3000,
                        DtrEnable = true
                    };
                    // Any serial error event closes the dongle through OnSerialPortError.
                    serialPort.ErrorReceived += OnSerialPortError;
                    serialPort?.Open();
                    Console.WriteLine("COM Port Connected (" + portName + ")");

                    string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    string[] splitVersion = appVersion.Split('.');

                    ByteUtil packet = new ByteUtil(Escape);
                    // 8-byte payload: the four version bytes, then 01 and three zero bytes.
                    packet.Put(Const.PK_STX, false)
                        .Put((byte)CmdDongle.CONNECT_REQUEST)
                        .PutShort(8)
                        .Put((byte)int.Parse(splitVersion[0]))
                        .Put((byte)int.Parse(splitVersion[1]))
                        .Put((byte)int.Parse(splitVersion[2]))
                        .Put((byte)int.Parse(splitVersion[3]))
                        .Put((byte)0x01)
                        .Put((byte)0)
                        .Put((byte)0)
                        .Put((byte)0)
                        .Put(Const.PK_ETX, false);

                    serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
                    Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");

                    // Background thread, so a running listener does not keep the process alive
                    // once the foreground threads exit.
                    Thread dongleListener = new Thread(DongleListener);
                    dongleListener.IsBackground = true;
                    dongleListener.Start();
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    DisconnectDongle();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads frames byte by byte while the port is open. A frame must start with STX; the
        /// command byte is read next, then bytes up to the first ETX, which can mark the end
        /// because Escape keeps ETX out of the body. The raw frame, still escaped, goes to
        /// ParsePacket on this thread, so ParsePacket's writes and its 3 s retry wait hold up
        /// further reading. Any framing error returns and ends the thread, and nothing here
        /// restarts it.
        /// </summary>
        private void DongleListener()
        {
            int read1 = 0;
            int read = 0;
            int read0 = 0;
            List<byte> readBytes = new List<byte>();

            try
            {
                while (serialPort != null && serialPort.IsOpen)
                {
                    readBytes.Clear();
                    String test = "";
                    // The first byte is read only when data is waiting, so the loop keeps polling
                    // while the port is quiet.
                    if (serialPort?.BytesToRead != 0)
                    {
                        try
                        {
                            read1 = serialPort.ReadByte();
                            test += "COM Port Data, recv : ";
                            test += read1.ToString("X2") + " ";
                            readBytes.Add((byte)read1);
                        }
                        catch (Exception)
                        {
                            test = ".";
                            continue;
                        }


                        if (read1 == Const.PK_STX)
                        {
                            // Counts the bytes read after the command byte. The do-while continues
                            // while the counter's value before incrementing is at most 1024, so at
                            // most 1026 bytes are read before giving up.
                            int infiniteWhile = 0;

                            read0 = serialPort.ReadByte();
                            test += read0.ToString("X2") + "(C) ";
                            readBytes.Add((byte)read0);
                            do
                            {
                                read = serialPort.ReadByte();
                                readBytes.Add((byte)read);
                                test += read.ToString("X2") + " ";
                                if (read == Const.PK_ETX) break;
                            } while (infiniteWhile++ <= 1024);

                            // Reached when the count ran out without an ETX.
                            if (read != Const.PK_ETX)
                            {
                                Console.WriteLine("COM Port Data : last byte error!");
                                return;
                            }

                            if (infiniteWhile >= 1024)
                            {
                                Console.WriteLine("COM Port Data : data overflow!");
                                return;
                            }

                            // For PEN_DOT_EVENT frames, byte 7 is the pen command, and only new
                            // pen down, up and dot commands are logged; every other frame is
                            // logged in full.
                            if (read0 == (int)CmdDongle.PEN_DOT_EVENT) // 191
                            {
                                int type = readBytes[7];

                                if (type == (int)Cmd.ONLINE_NEW_PEN_DOWN_EVENT || type == (int)Cmd.ONLINE_NEW_PEN_UP_EVENT || type == (int)Cmd.ONLINE_NEW_PEN_DOT_EVENT)
                                {
                                    Console.WriteLine(test);
                                }
                            }
                            else
                            {
                                Console.WriteLine(test);
                            }
                            ParsePacket(readBytes.ToArray());
                        }
                        else
                        {
                            Console.WriteLine();
                            Console.WriteLine("COM Port Data : first byte error!");
                            return;
                        }
                    }
                }
            }
            catch
            {
                // A read timeout, or a port closed or nulled by DisconnectDongle during a read,
                // ends the listener here.
                Console.WriteLine();
                Console.WriteLine("COM Port Data : Disconnected!!!");
            }
        }

        /// <summary>
        /// Closes and forgets the port, after which the listener's loop condition fails or its next
        /// read throws. ConnectDongle can open a port again only after this, since it requires
        /// serialPort to be null.
        /// </summary>
        public void DisconnectDongle()
        {
            serialPort?.Close();
            serialPort = null;
            portName = "";
        }

        /// <summary>
        /// Takes a whole pen frame built with Escape, beginning with STX and ending with ETX. Those
        /// two bytes are dropped and sent as DLE e0 and DLE e1, their escaped forms, so inside this
        /// frame they can't be read as its own markers. The length field is byteArray.Length, e.g.
        /// 47 for Connect's frame when nothing in it needed escaping.
        /// </summary>
        public void Send(byte[] byteArray)
        {
            // WRITE data to port!!!
            var packet = new ByteUtil(Escape);
            // The length is escaped; the inner bytes are already escaped, so they go in with
            // escape = false, as a second pass would double every 7d.
            packet.Put(Const.PK_STX, false)
                .Put((byte)CmdDongle.SEND_TO_PEN_REQUEST)
                .PutShort((short)byteArray.Length);
            // ignore escaping for STX cmd ETX 

            packet.Put(Const.PK_DLE, false).Put((byte)0xe0);
            // Indexes 1 through Length - 2 are the bytes between the pen frame's STX and ETX.
            for (int i = 1; i < byteArray.Length - 1; i++)
            {
                packet.Put(byteArray[i], false);
            }

            packet.Put(Const.PK_DLE, false).Put((byte)0xe1);
            packet.Put(Const.PK_ETX, false);
            serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
            Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
        }

        /// <summary>
        /// Rebuilds a plain pen frame from a raw dongle frame as STX, the unescaped inner bytes,
        /// then ETX. Copying starts at index 6 for FROM_PEN_EVENT, at 7 for PEN_DOT_EVENT (the pen
        /// command byte the listener checks), and at 0 for any other command. It stops before the
        /// last three bytes of the frame.
        /// </summary>
        private byte[] SplitData(byte[] readData)
        {
            var ret = new ByteUtil(null);
            ret.Put(Const.PK_STX, false);

            int start = 0;
            switch ((CmdDongle)readData[Const.PK_POS_CMD])
            {
                case CmdDongle.FROM_PEN_EVENT:
                    start = 6;
                    break;
                case CmdDongle.PEN_DOT_EVENT:
                    start = 7;
                    break;
            }

            // jump records that the previous byte was DLE. The DLE is dropped and the next byte is
            // XORed with 0x20, so 7d e1 becomes c1 and 7d 5d becomes 7d. The XOR is written back
            // into readData, which changes the caller's array.
            bool jump = false;
            for (int i = start; i < readData.Length - 3; i++)
            {
                if (readData[i] == Const.PK_DLE)
                {
                    jump = true;
                    continue;
                }

                if (jump)
                {
                    readData[i] ^= 0x20;
                }

                ret.Put(readData[i]);
                jump = false;
            }

            ret.Put(Const.PK_ETX, false);

            return ret.ToArray();
        }

        /// <summary>
        /// Handles one raw frame from the listener by the dongle command at index 1.
        /// CONNECT_RESPONSE and PEN_CONNECTION_INFO_RESPONSE drive the handshake, pen data frames
        /// are unwrapped by SplitData and forwarded, and other commands are ignored.
        /// </summary>
        private void ParsePacket(byte[] readData)
        {
            ByteUtil packet = new ByteUtil(Escape);

            switch ((CmdDongle)readData[Const.PK_POS_CMD])
            {
                case CmdDongle.CONNECT_RESPONSE:
                    // The dongle answered the connect request, so this asks for the pen's
                    // connection state, with two zero bytes in the length position.
                    packet.Put(Const.PK_STX, false)
                        .Put((byte)CmdDongle.PEN_CONNECTION_INFO_REQUEST)
                        .Put((byte)0)
                        .Put((byte)0)
                        .Put(Const.PK_ETX, false);
                    serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
                    Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
                    break;
                case CmdDongle.PEN_CONNECTION_INFO_RESPONSE:
                    // A nonzero result byte ends the handshake here; nothing asks again.
                    if (readData[Const.PK_POS_RESULT] != 0x00) // result 실패
                        break;
                    // Status byte at index 5: 0x03 leads to Connect. Any other value waits 3 s on
                    // the listener thread and asks again, so this repeats until the status is 0x03
                    // or the port closes.
                    if (readData[5] != 0x03) // penStatus
                    {
                        Thread.Sleep(3000);
                        packet.Put(Const.PK_STX, false)
                        .Put((byte)CmdDongle.PEN_CONNECTION_INFO_REQUEST)
                        .Put((byte)0)
                        .Put((byte)0)
                        .Put(Const.PK_ETX, false);
                        serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
                        Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
                    }
                    else
                    {
                        Connect();
                    }
                    break;
                // This pen data is forwarded first, and then a FROM_PEN_EVENT_RESPONSE is written
                // back to the dongle.
                case CmdDongle.FROM_PEN_EVENT: // to pc app
                    byte[] subBytes = SplitData(readData);
                    PenController.OnDataReceived(subBytes);
                    // Result byte 0 followed by a zero length.
                    packet.Put(Const.PK_STX, false)
                        .Put((byte)CmdDongle.FROM_PEN_EVENT_RESPONSE)
                        .Put((byte)0)
                        .PutShort(0)
                        .Put(Const.PK_ETX, false);
                    serialPort?.Write(packet.ToArray(), 0, packet.ToArray().Length);
                    Console.WriteLine("COM Port Data, send (" + BitConverter.ToString(packet.ToArray()) + ")");
                    break;
                // Dot data is forwarded without any reply to the dongle.
                case CmdDongle.PEN_DOT_EVENT: // to pc app
                    subBytes = SplitData(readData);
                    PenController.OnDataReceived(subBytes);
                    break;
                case CmdDongle.PEN_CONNECTED_EVENT: // to pc app
                    // Sends the pen connect request directly, without the status query.
                    Connect();
                    break;
                case CmdDongle.SEND_TO_PEN_RESPONSE:
                case CmdDongle.PEN_DISCONNECTED_EVENT:
                case CmdDongle.SET_CALIBRATION_MODE_RESPONSE:
                case CmdDongle.EXIT_CALIBRATION_MODE_RESPONSE:
                case CmdDongle.SETUP_CALIBRATION_RESPONSE:
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the error type to a log message, leaving it empty for types not listed, then closes
        /// the dongle, so any serial error event ends the session.
        /// </summary>
        private void OnSerialPortError(object sender, SerialErrorReceivedEventArgs e)
        {
            SerialError error = e.EventType;

            string errorMessage = "";

            switch (error)
            {
                case SerialError.Frame:
                    errorMessage = "HardWare Framing Error";
                    break;
                case SerialError.Overrun:
                    errorMessage = "Charaters Buffer Over Run";
                    break;
                case SerialError.RXOver:
                    errorMessage = "Input Buffer OverFlow";
                    break;
                case SerialError.RXParity:
                    errorMessage = "Founded Parity Error";
                    break;
                case SerialError.TXFull:
                    errorMessage = "Write Buffer was Fulled";
                    break;
            }

            Console.WriteLine("COM Port error(" + serialPort?.PortName + ") : " + errorMessage);
            DisconnectDongle();
        }
    }
}
