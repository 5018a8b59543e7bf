/*
 * Declares Transformation as a static class hidden from COM; because it is static, it can only
 * hold static members and is never instantiated.
 */
using Dapper;
using Jobqueue;
using SyriVik;
using Cylerio.CommonLibrary.Extensions;
using RensaLin;
using RensaLin.Logger;
using RegulaControls;
using Renci.SshNet;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using MsgProcessor;
using DbProp = DTO.Property;

namespace BL
{
    [ComVisible(false)]
    public static class Transformation
    {
    }
}
