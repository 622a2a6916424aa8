/*
 * Reads a message by id and language, with one parameter, through the service tier's
 * GetMessageData method.
 */
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.BusinessComponent;

namespace SoldeVex.PriveBex.Core.Application
{
    public static class GetMessage
    {
        public static SolreraMessage GetMessageWithParam(string messageId, string langId, string param)
        {
            return DataBase.Instance.GetMessageData(messageId, langId, param);
        }
    }
}
