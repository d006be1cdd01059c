// The chat message view models name the message parameters as vCloudClient.X.
global using vCloudClient = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
