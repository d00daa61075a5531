/*
 * Codes for the outcome of a file transfer, with fixed numeric values starting at zero for
 * success.
 */
namespace evritra.mivenor.service.evrirex.phoneManager.Business
{
    public enum TransferResult
    {
        SUCCESS = 0,                    //文件正确传输
        CANCEL = 1,                     //传输用户取消
        NOT_ENOUGH_SPACE = 2,           //源文件不存在或文件大小超过存储空间
        FAILD_FILE_NOT_EXISTS = 3,      //源文件不存在
        FAILD = 4                       //传输失败，请重试
    }
}
