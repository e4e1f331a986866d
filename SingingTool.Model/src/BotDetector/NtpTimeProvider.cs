using System;
using System.Net;
using System.Net.Sockets;

namespace SingingTool.Model.BotDetector {
    public class NtpTimeProvider : ITimeProvider {
        /// <summary>
        /// Send and receive timeouts in milliseconds.
        /// </summary>
        private const int timeOut = 500;
        /// <summary>
        /// get datetime by ntp server
        /// </summary>
        /// <returns></returns>
        public DateTime GetDateTime() {
            return GetNetworkTime();
        }

        private static readonly string ntpServer = "pool.ntp.org";
        /// <summary>
        /// get ntp time
        /// </summary>
        /// <returns></returns>
        private DateTime GetNetworkTime() {
            const int scale = 1000;
            //default ntp port 123
            IPEndPoint ep;

            ulong intPart;
            ulong fractPart;

            DateTime dateTime;
            //NTP message size - 16 bytes of the digest (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            //LI = 0 (no warning)
            //VN = 3 (IPv4 only)
            //Mode = 3 (Client Mode)
            ntpData[0] = 0x1B;

            try {
                //The UDP port number assigned to NTP is 123
                ep = new IPEndPoint(System.Net.Dns.GetHostEntry(ntpServer).AddressList[0], 123);
                //开启一个新的Socket
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)) {
                    socket.SendTimeout = timeOut;
                    socket.ReceiveTimeout = timeOut;
                    //首先在发送第一个数据包时UDP将自动锁定客户端和服务器的IP，之后，全部的socket.Send和socket.Receive调用将不执行IP地址检查
                    //连接至by NTP server
                    socket.Connect(ep);
                    //发送48个字节数据去发起ntp会话
                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                    socket.Close();
                }
                //See t = ((FF)HighShort * 2 ** 32 + (FF)LowShort)*1000/2 **32
                //保存整形数据
                intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
                //保存小数位数据
                fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

                //计算整个时间1000是为了将其变为毫秒
                var milliseconds = intPart * scale + (fractPart * scale) / 0x100000000L;
                //创建并转换为datetime
                dateTime = new DateTime(1900, 1, 1);
                //为该日期增加毫秒
                dateTime = dateTime.AddMilliseconds((long)milliseconds);

            } catch (Exception) {
                // Any network or parse failure becomes one generic exception; callers must catch
                // it.
                throw new Exception("disconnect to ntpServer.");
            }
            return dateTime;
        }

    }
}
