/*
 * Describes one terminal under the TerminalInfo tag: its id, name, description, state,
 * organization description, software version, model and capability string. The public constructor
 * stores each value in a property and writes it under an AfterSalesTags key. Convert rebuilds an
 * instance from a received Message through the private constructor, or returns null for any other
 * tag. Several properties sit under differently named tags: Id under TerminalId, Name under
 * TerminalName, OrganizationDescription under OrganizationName and Model under TerminalModel. Both
 * constructors must keep using the same pairing.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class TerminalMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public TerminalAfterSalesState TerminalState { get; }
        public string OrganizationDescription { get; }
        public string SoftwareVersion { get; }
        public string Model { get; }
        public string Capability { get; }

        /// <summary>
        /// 构建终端消息
        /// </summary>
        /// <param name="id">终端ID</param>
        /// <param name="name">终端名字</param>
        /// <param name="description">终端描述</param>
        /// <param name="organizationDescription">单位描述</param>
        /// <param name="terminalState">终端状态</param>
        /// <param name="softewareVersion">软件版本</param>
        /// <param name="model">终端型号</param>
        /// <param name="capability">功能列表</param>
        public TerminalMessage(string id, string name, string description, string organizationDescription, TerminalAfterSalesState terminalState, string softewareVersion, string model, string capability)
            : base(AfterSalesTags.TerminalInfo)
        {
            Id = id;
            Name = name;
            Description = description;
            TerminalState = terminalState;
            OrganizationDescription = organizationDescription;
            SoftwareVersion = softewareVersion;
            Model = model;
            Capability = capability;

            AddMessage(AfterSalesTags.TerminalId, new StringElement(id));
            AddMessage(AfterSalesTags.TerminalName, new StringElement(name));
            AddMessage(AfterSalesTags.Description, new StringElement(description));
            // The state enum is sent as its int value and cast back with no range check, so an
            // undefined number such as 42 arrives as (TerminalAfterSalesState)42.
            AddMessage(AfterSalesTags.TerminalState, new IntegerElement((int)terminalState));
            AddMessage(AfterSalesTags.OrganizationName, new StringElement(organizationDescription));
            AddMessage(AfterSalesTags.SoftwareVersion, new StringElement(softewareVersion));
            AddMessage(AfterSalesTags.TerminalModel, new StringElement(model));
            // Capability travels as one string, and nothing here splits it into separate entries.
            AddMessage(AfterSalesTags.Capability, new StringElement(capability));
        }

        private TerminalMessage(Message message)
            : base(message)
        {
            // Each property is read from the tag its counterpart was written under in the public
            // constructor; changing a tag on one side only would pair the values wrongly.
            Id = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
            Name = GetElement<StringElement>(AfterSalesTags.TerminalName).Value;
            Description = GetElement<StringElement>(AfterSalesTags.Description).Value;
            TerminalState = (TerminalAfterSalesState)GetElement<IntegerElement>(AfterSalesTags.TerminalState).Value;
            OrganizationDescription = GetElement<StringElement>(AfterSalesTags.OrganizationName).Value;
            SoftwareVersion = GetElement<StringElement>(AfterSalesTags.SoftwareVersion).Value;
            Model = GetElement<StringElement>(AfterSalesTags.TerminalModel).Value;
            Capability = GetElement<StringElement>(AfterSalesTags.Capability).Value;

        }

        /// <summary>
        /// Returns null rather than throwing when the tag is not TerminalInfo.
        /// </summary>
        public static TerminalMessage Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.TerminalInfo)
            {
                return null;
            }

            return new TerminalMessage(message);
        }

    }
}
