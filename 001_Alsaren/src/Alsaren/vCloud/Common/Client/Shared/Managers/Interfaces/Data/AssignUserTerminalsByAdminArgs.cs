/*
 * Event arguments carrying the terminal and organization lists assigned to a user. The constructor
 * keeps the given list instances, so later changes to those lists show through.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class AssignUserTerminalsByAdminArgs : EventArgs
    {
        public List<TerminalInfo> Terminals { get; }
        public List<OrganizationInfo> Organization { get; }

        public AssignUserTerminalsByAdminArgs(List<TerminalInfo> terminals,List<OrganizationInfo> organization)
        {
            Terminals = terminals;
            Organization = organization;
        }
    }
}
