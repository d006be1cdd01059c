namespace Alsaren.Modules.IO.RemotePrintService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "PrintService", ConfigurationName = "RemotePrintService.IPrinteSerivice")]
    public interface IPrinteSerivice
    {

        [System.ServiceModel.OperationContractAttribute(Action = "PrintService/IPrinteSerivice/PrintImage", ReplyAction = "PrintService/IPrinteSerivice/PrintImageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrintServiceError), Action = "PrintService/IPrinteSerivice/PrintImagePrintServiceErrorFault", Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
        void PrintImage(string[] images, string printName, ImageFormat format, PrintConfig config);

        [System.ServiceModel.OperationContractAttribute(Action = "PrintService/IPrinteSerivice/PrintTemplate", ReplyAction = "PrintService/IPrinteSerivice/PrintTemplateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrintServiceError), Action = "PrintService/IPrinteSerivice/PrintTemplatePrintServiceErrorFault", Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
        void PrintTemplate(string[] images, string printName, TemplateImageFormat format, PrintConfig config, TemplateInfo info);

        [System.ServiceModel.OperationContractAttribute(Action = "PrintService/IPrinteSerivice/PrintXpsFile", ReplyAction = "PrintService/IPrinteSerivice/PrintXpsFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrintServiceError), Action = "PrintService/IPrinteSerivice/PrintXpsFilePrintServiceErrorFault", Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
        void PrintXpsFile(string file, string printName, PrintConfig config);

        [System.ServiceModel.OperationContractAttribute(Action = "PrintService/IPrinteSerivice/Ping", ReplyAction = "PrintService/IPrinteSerivice/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrintServiceError), Action = "PrintService/IPrinteSerivice/PingPrintServiceErrorFault", Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
        bool Ping();

        [System.ServiceModel.OperationContractAttribute(Action = "PrintService/IPrinteSerivice/OpenPrintDialog", ReplyAction = "PrintService/IPrinteSerivice/OpenPrintDialogResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrintServiceError), Action = "PrintService/IPrinteSerivice/OpenPrintDialogPrintServiceErrorFault", Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
        void OpenPrintDialog(string printName);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "ImageFormat", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public enum ImageFormat : int
    {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images1X1 = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images1X2 = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images2X1 = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images2X2 = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images1X3 = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images3X1 = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images2X3 = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images3X2 = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images3X3 = 8,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "PrintErrorLevelEnum", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public enum PrintErrorLevelEnum : int
    {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Warning = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fatal = 2,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "TemplateImageFormat", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public enum TemplateImageFormat : int
    {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImageOnlyA42X3 = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImageOnly6R2X3 = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImageOnlyS8R2X4 = 2,
    }
}
