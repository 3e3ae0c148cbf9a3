/*
 * Sends single-line text commands to the mail-sending service over TCP and reads back a single
 * reply line, opening a new connection for each command. The campaign requests are a verb followed
 * by the campaign Guid. The liveness check sends PING and turns any exception into false. Host and
 * port are read from GlobalConfig on every call.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace TABS.Mailer
{
    /// <summary>
    /// 메일 발송 서비스에 명령을 보낸다. 명령 하나가 TCP 연결 하나에 텍스트 한 줄이고, 서비스는 한 줄로 답한다.
    /// 전달하지 못한 명령은 예외를 던진다.
    /// </summary>
    public class ServiceCommand
    {
        /// <summary>서비스가 응답하는지</summary>
        public bool IsRunService
        {
            get
            {
                // Any failure counts as not running, whether the connection is refused,
                // ServicePort fails to parse or no reply line arrives; the reply text itself is
                // not checked.
                try
                {
                    Send("PING");
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void StopCampaignSending(Guid campaign)
        {
            // The Guid is written in its default hyphenated form, e.g. "STOP
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301".
            Send("STOP " + campaign);
        }

        public void TestSending(Guid campaign)
        {
            Send("TEST " + campaign);
        }

        string Send(string command)
        {
            using (TcpClient client = new TcpClient(GlobalConfig.ServiceHost, GlobalConfig.ServicePort))
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()))
            {
                writer.WriteLine(command);
                // Without the flush the command could stay in the writer's buffer, and ReadLine
                // would then wait for a reply that never comes.
                writer.Flush();
                string answer = reader.ReadLine();
                // A null here means the service closed the connection before sending a full line.
                if (answer == null)
                    throw new IOException("메일 발송 서비스가 응답하지 않습니다.");
                return answer;
            }
        }
    }
}
