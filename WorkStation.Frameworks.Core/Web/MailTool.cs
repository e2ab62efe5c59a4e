/*
 * Sends one HTML mail through an SMTP server with SSL, using the credentials and sender stored on
 * the instance. SendExternalMail builds a MailMessage from the recipient, copy and blind-copy
 * arrays and the attachments, then sends it. It reports the outcome as a string instead of
 * throwing.
 */
using System;
using System.Text;
using System.Collections;
using System.Net.Mail;
using System.Net;

namespace WorkStation.Frameworks.Core.Web
{
    public class MailTool
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string From { get; set; }

        public string SmtpServer { get; set; }

        /// <summary>
        /// Stores the values as given; they are not used until a mail is sent.
        /// </summary>
        public MailTool(string userName, string password, string from, string smtpServer)
        {
            this.UserName = userName;
            this.Password = password;
            this.From = from;
            this.SmtpServer = smtpServer;
        }

        /// <summary>
        /// 发送外部邮件，支持群发和附件以及内容体为html
        /// </summary>
        /// <param name="SendTo">主收件人</param>
        /// <param name="CopyTo">抄送人列表</param>
        /// <param name="BlindCopyTo">暗抄收件人</param>
        /// <param name="Subject">邮件主题</param>
        /// <param name="Body">邮件内容</param>
        /// <param name="fileTable">附件名称与附件物理路径的对应关系</param>
        /// <returns>发送成功则返回True加上分割符号，否则返回False附加错误异常信息</returns>
        public string SendExternalMail(string[] SendTo, string[] CopyTo, string[] BlindCopyTo, string Subject, string Body, Hashtable fileTable)
        {
            MailMessage msg = null;
            SmtpClient mailClient = null;
            try
            {
                //设置发送包
                msg = new MailMessage();

                //收件人
                if (SendTo != null && SendTo.Length > 0)
                {
                    // Null or empty recipient arrays are skipped. Each address string is parsed by
                    // MailAddressCollection.Add, which throws on a malformed address, and that
                    // exception becomes the FALSE result.
                    foreach (string to in SendTo)
                    {
                        msg.To.Add(to);
                    }
                }

                //抄送人
                if (CopyTo != null && CopyTo.Length > 0)
                {
                    foreach (string cto in CopyTo)
                    {
                        msg.CC.Add(cto);
                    }
                }

                //暗抄收件人
                if (BlindCopyTo != null && BlindCopyTo.Length > 0)
                {
                    foreach (string bcc in BlindCopyTo)
                    {
                        msg.Bcc.Add(bcc);
                    }
                }

                msg.Body = Body;
                msg.Subject = Subject;
                // A null or malformed From address makes MailAddress throw, which also ends in the
                // FALSE result.
                msg.From = new MailAddress(this.From);
                msg.BodyEncoding = System.Text.Encoding.UTF8;//设置邮件编码
                msg.IsBodyHtml = true;//html格式

                //附件
                if (fileTable != null && fileTable.Count > 0)
                {
                    // Keys are the names the recipient sees, and values are the paths the
                    // attachments are read from.
                    foreach (String fileName in fileTable.Keys)
                    {
                        Attachment attachment = new Attachment(fileTable[fileName].ToString());
                        attachment.Name = fileName;
                        msg.Attachments.Add(attachment);
                    }
                }

                //设置SMTP服务器
                mailClient = new SmtpClient(SmtpServer)
                {
                    EnableSsl = true,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    Credentials = new NetworkCredential(this.UserName, this.Password)//登录凭证
                };
                //发送
                mailClient.Send(msg);
            }
            catch (Exception ex)
            {
                // Any failure, from address parsing to sending, returns FALSE^ followed by the
                // exception text. The part before ^ is the status and the part after it is the
                // detail.
                return "FALSE^" + ex.ToString();
            }
            finally
            {
                //释放附件
                if (msg != null)
                {
                    // Attachments are disposed before the message and the client after it, on
                    // success and failure alike.
                    foreach (Attachment attachment in msg.Attachments)
                    {
                        attachment.Dispose();
                    }
                    msg.Dispose();
                }
                if (mailClient != null) mailClient.Dispose();
            }
            // Reached only when Send returned without throwing.
            return "TRUE^";
        }


    }
}
