/*
 * Immutable pair returned by a work-order query: the mapped work orders and the server's
 * last-update time, both set once in the constructor.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
	public class WorkOrdersResult
	{
		public IEnumerable<WorkOrder> WorkOrders { get; }
		public DateTime LastUpdateDateTime { get; }

		public WorkOrdersResult(IEnumerable<WorkOrder> workOrders, DateTime lastUpdateDateTime)
		{
			WorkOrders = workOrders;
			LastUpdateDateTime = lastUpdateDateTime;
		}
	}
}
