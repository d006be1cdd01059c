// Stand-in for the vCloud terminal SDK (Alsaren.vCloud.SDK.*): the terminal that connects to the
// vCloud server, logs on and exchanges terminal records, data files, work orders and diagnosis
// packages. The vCloud server is another machine and its protocol client is not in this build:
// Connect fails with SDKUnavailableException, so a terminal never logs on and the workstation's
// remote diagnosis takes its failure paths (the test answers false, uploads end in the failed queue).
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.EntityInterfaces;
using Alsaren.vCloud.SDK.Lorvizo.Entities;
using Alsaren.vCloud.SDK.Lorvizo.SDKResults;

namespace Alsaren.vCloud.SDK
{
    public static class SDKClient
    {
        /// <summary>Raised when the server refuses this terminal's connection.</summary>
        public static event EventHandler ConnectionDenied;
    }

    public class SDKUnavailableException : Exception
    {
        public SDKUnavailableException(string message) : base(message)
        {
        }
    }
}

namespace Alsaren.vCloud.SDK.Lorvizo.SDKResults
{
    public enum SDKLoginResult
    {
        LoginSuccess,
        LogOffSuccess,
        Fail_MultiLogin,
        Fail_NotConnected,
    }

    public class SDKCreateWorkOrderResult
    {
        public SDKCreateWorkOrderResult(string workOrderId)
        {
            WorkOrderId = workOrderId;
        }

        public string WorkOrderId { get; private set; }
    }

    public class SDKEntitiesResult<T>
    {
        public SDKEntitiesResult(IList<T> entities, int totalCount)
        {
            Entities = entities;
            TotalCount = totalCount;
        }

        public IList<T> Entities { get; private set; }

        public int TotalCount { get; private set; }
    }
}

namespace Alsaren.vCloud.SDK.Lorvizo.Terminal
{
    public class SDKTerminal : IDisposable
    {
        public bool Connected { get; private set; }

        public void Connect(string host, int port)
        {
            throw new SDKUnavailableException(string.Format("Connect to vCloud {0}:{1}: no vCloud client in this build", host, port));
        }

        public SDKLoginResult Login(string account, string password)
        {
            return SDKLoginResult.Fail_NotConnected;
        }

        public SDKLoginResult LogOff(string account, string password)
        {
            return SDKLoginResult.Fail_NotConnected;
        }

        public ISDKTerminalRecord GetTerminalRecord(string id)
        {
            throw NotConnected();
        }

        public ISDKTerminalRecord CreateTerminalRecord(IRecordInfo recordInfo)
        {
            throw NotConnected();
        }

        public ISDKTerminalWorkOrder CreateTerminalWorkOrder()
        {
            throw NotConnected();
        }

        public ISDKTerminalDiagnosisPackage CreateTerminalDiagnosisPackage()
        {
            throw NotConnected();
        }

        public void Dispose()
        {
            Connected = false;
        }

        private static Exception NotConnected()
        {
            return new InvalidOperationException("The terminal is not connected.");
        }
    }

    public interface ISDKTerminalRecord
    {
        string Id { get; }

        ISDKTerminalData CreateTerminalData(string dataType, string application, byte[] preview, PatientInfo patient);
    }

    public interface ISDKTerminalData
    {
        void UploadDataFile(Uri dataFile);
    }

    public interface ISDKTerminalWorkOrder : IDisposable
    {
        IEnumerable<IWorkOrder> GetWorkOrders(int startIndex, int count, out int totalCount, WorkOrderFilter filter, out DateTime receiveTime);

        IWorkOrder GetWorkOrderDetail(string workOrderId);

        string GetOrCreateWorkOrderId(IPatient patient);

        SDKCreateWorkOrderResult CreateWorkOrder(string organizationId, string doctorId, string description, IEnumerable<string> packageIds, DateTime appointmentTime, IPatient patient);

        UpdateWorkOrderStateResult UpdateWorkOrderState(string workOrderId, WorkOrderState state);
    }

    public interface ISDKTerminalDiagnosisPackage : IDisposable
    {
        SDKEntitiesResult<IDiagnosisPackage> GetDiagnosisPackagesByOrganizationId(string organizationId, string name, int startIndex, int count);
    }

    /// <summary>Converts a file of one data type into the type the server takes.</summary>
    public interface IDataConverter
    {
        string SourceType { get; }
        string DestType { get; }
        string DestExt { get; }
        void Convert(Uri source, Uri dest);
    }
}

namespace Alsaren.vCloud.SDK.Lorvizo.Terminal.Windows
{
    public static class SDKInitializer
    {
        /// <summary>Prepares the SDK before a terminal is made; the stand-in has nothing to prepare.</summary>
        public static void Initialize()
        {
        }
    }
}

namespace Alsaren.vCloud.Initializer.Windows
{
    /// <summary>The vCloud client libraries' start (cache folder, network, log, XML); the stand-in has nothing to start.</summary>
    public static class Initializer
    {
        public static void InitializeIo(string cacheDirectory)
        {
        }

        public static void InitializeNetwork()
        {
        }

        public static void InitializeLog()
        {
        }

        public static void InitializeXmlEngine()
        {
        }
    }
}
