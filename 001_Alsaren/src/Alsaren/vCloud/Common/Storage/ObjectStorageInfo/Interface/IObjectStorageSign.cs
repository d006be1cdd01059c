namespace Alsaren.vCloud.Common.Storage.ObjectStorageInfo.Interface
{
    /// <summary>
    /// Signs requests to an object storage bucket: the address of an object and the authorization
    /// of a request (HTTP method, object name).
    /// </summary>
    public interface IObjectStorageSign
    {
        string GetUrl(string fileName);

        string SignRequest(string httpMethod, string fileName);
    }
}
