/*
 * Fetches storage server URLs from the server on first use and keeps each in a static field shared
 * by every caller. Each getter sends its request through the given client leaf with a 10000
 * timeout, and stores the URL only when the converted result is non-null. A null or empty value
 * leaves the cache unset, so the next call asks the server again.
 */
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Client.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    internal class StorageUrlHelper
    {
        private static string _chatStorageServerUrl;
        private static string _courseStorageServerUrl;
        private static string _defaultStorageServerUrl;


        public static string GetChatStorageServerUrl(ClientLeaf clientLeaf)
        {
            if (string.IsNullOrEmpty(_chatStorageServerUrl))
            {
                var serverUrlRequest = new GetStorageServerRequest();
                // Chat and default URLs use the same request type but are cached separately, so
                // each getter makes its own first round trip.
                var result = GetStorageServerResult.Convert(clientLeaf.Send(serverUrlRequest, 10000));
                if (result != null)
                {
                    _chatStorageServerUrl = result.ServerUrl;
                }
            }

            return _chatStorageServerUrl;
        }

        public static string GetCourseStorageServerUrl(ClientLeaf clientLeaf)
        {
            // Once this is set, later calls return it for any clientLeaf passed in, even a
            // different one.
            if (string.IsNullOrEmpty(_courseStorageServerUrl))
            {
                var serverUrlRequest = new GetCourseStorageServerRequest();
                var result = GetCourseStorageServerResult.Convert(clientLeaf.Send(serverUrlRequest, 10000));
                if (result != null)
                {
                    _courseStorageServerUrl = result.ServerUrl;
                }
            }

            return _courseStorageServerUrl;
        }

        public static string GetDefaultStorageServerUrl(ClientLeaf clientLeaf)
        {
            if (string.IsNullOrEmpty(_defaultStorageServerUrl))
            {
                var serverUrlRequest = new GetStorageServerRequest();
                var result = GetStorageServerResult.Convert(clientLeaf.Send(serverUrlRequest, 10000));
                if (result != null)
                {
                    _defaultStorageServerUrl = result.ServerUrl;
                }
            }

            return _defaultStorageServerUrl;
        }
    }
}
