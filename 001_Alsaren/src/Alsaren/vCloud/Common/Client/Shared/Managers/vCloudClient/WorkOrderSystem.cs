/*
 * Client-side work-order operations that each build a protocol request, send it through the
 * ClientLeaf with a timeout argument of 10000, and map the reply into local data objects.
 * Initialize must run first, since every call uses the leaf and account id it stores. When the
 * reply's Convert yields null, the call throws InvalidOperationException; update also maps three
 * specific result codes to their own messages. Fetched work orders have their dates turned into
 * local time, and descriptions fall back to names when empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.WorkOrder;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
	public class WorkOrderSystem : IWorkOrderSystem
	{
		private ClientLeaf _clientLeaf;
		/// <summary>
		/// Sent as the creating account in CreateWorkOrderAsync.
		/// </summary>
		private string _accountId;

		public void Initialize(string accountId, ClientLeaf clientLeaf)
		{
			_clientLeaf = clientLeaf;
			_accountId = accountId;
		}

		public async Task<WorkOrdersResult> GetWorkOrdersAsync(IWorkOrderFilter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("WorkOrderFilter");
			}

			var wof = new WorkOrderFilterMessage(
				filter.StartTime,
				filter.EndTime,
				filter.PatientName,
				filter.PatientIdentityCardId,
				filter.SourceName,
				filter.WorkOrderSources,
				filter.WorkOrderStates,
				filter.OrganizationIds,
				filter.TerminalIds);
			// Turns the filter's item offset into a page number, rounding up when the offset is
			// not a multiple of the page size: StartIndex 20 with Count 10 gives page 2, and
			// StartIndex 25 gives page 3. A Count of zero throws DivideByZeroException.
			int skipCount = filter.StartIndex;
			int perPageSize = filter.Count;
			int pageIndex = skipCount % perPageSize == 0 ? skipCount / perPageSize : skipCount / perPageSize + 1;
			var loadWorkOrdersRequest = new LoadWorkOrdersRequest(wof, pageIndex, perPageSize, "", false);

			var response = await _clientLeaf.SendAsync(loadWorkOrdersRequest, 10000);
			var loadWorkOrdersSuccess = LoadWorkOrdersSuccess.Convert(response);
			if (loadWorkOrdersSuccess != null)
			{
				var workOrders = new List<WorkOrder>();
				foreach (var workOrderMessage in loadWorkOrdersSuccess.WorkOrders)
				{
					// Terminal, organization and patient fields keep their defaults when the
					// message leaves those parts null.
					var workOrder = new WorkOrder
					{
						Id = workOrderMessage.Id,
						AppointmentTime = workOrderMessage.AppointmentTime.ToLocalTime(),
						Number = workOrderMessage.Number,
						Source = workOrderMessage.Source,
						State = workOrderMessage.State,
					};
					if (workOrderMessage.Terminal != null)
					{
						workOrder.TerminalId = workOrderMessage.Terminal.TerminalId;
						// Uses the description when present, else the name; organizations,
						// packages and items use the same fallback.
						workOrder.TerminalDesc = string.IsNullOrEmpty(workOrderMessage.Terminal.Description)
							? workOrderMessage.Terminal.Name
							: workOrderMessage.Terminal.Description;
					}
					if (workOrderMessage.Organization != null)
					{
						workOrder.OrganizationId = workOrderMessage.Organization.OrganizationId;
						workOrder.OrganizationDesc = string.IsNullOrEmpty(workOrderMessage.Organization.Description)
							? workOrderMessage.Organization.Name
							: workOrderMessage.Organization.Description;
					}
					if (workOrderMessage.Patient != null)
					{
						workOrder.IdentityCardId = workOrderMessage.Patient.PatientId;
						workOrder.FirstName = workOrderMessage.Patient.FirstName;
						workOrder.LastName = workOrderMessage.Patient.LastName;
						if (workOrderMessage.Patient.Birthday != null)
						{
							// Birthday is optional and copied, in local time, only when present.
							workOrder.Birthday = workOrderMessage.Patient.Birthday.Value.ToLocalTime();
						}
						workOrder.GenderType = workOrderMessage.Patient.GenderType;
					}
					workOrder.DoctorId = workOrderMessage.DoctorId;
					foreach (var workOrderDiagPkgMessage in workOrderMessage.DiagnosisPackages)
					{
						// Each package takes the work order's organization and id, and each of its
						// items records the package id.
						var diagnosisPackage = new ExamPackage
						{
							Description = string.IsNullOrEmpty(workOrderDiagPkgMessage.Description)
								? workOrderDiagPkgMessage.Name
								: workOrderDiagPkgMessage.Description,
							Id = workOrderDiagPkgMessage.Id,
							OrganizationId = workOrder.OrganizationId,
							WorkOrderId = workOrder.Id
						};
						foreach (var workOrderDiagItmMessage in workOrderDiagPkgMessage.DiagnosisItems)
						{
							diagnosisPackage.AddExamItem(new ExamItem
							{
								Description = string.IsNullOrEmpty(workOrderDiagItmMessage.Description)
									? workOrderDiagItmMessage.Name
									: workOrderDiagItmMessage.Description,
								Id = workOrderDiagItmMessage.Id,
								PackageId = diagnosisPackage.Id
							});
						}
						workOrder.AddPackage(diagnosisPackage);
					}
					foreach (var medicalHistoryMessage in workOrderMessage.MedicalHistories)
					{
						// Medical history times are copied as received, without local conversion.
						workOrder.AddMedicalHistory(new MedicalHistory
						{
							Id = medicalHistoryMessage.Id,
							CreateTime = medicalHistoryMessage.CreateTime,
							Description = medicalHistoryMessage.MedicalHistory
						});
					}
					workOrders.Add(workOrder);
				}
				return new WorkOrdersResult(workOrders, loadWorkOrdersSuccess.LastUpdateDateTime.ToLocalTime());
			}

			throw new InvalidOperationException("get work orders fail.");
		}

		/// <summary>
		/// Sends patient, packages and histories as one create request marked with the user source
		/// and the stored account id; a null history list is sent as an empty one. The returned
		/// WorkOrder holds only the id, number and the two times from the reply, which are not
		/// converted to local time.
		/// </summary>
		public async Task<WorkOrder> CreateWorkOrderAsync(string organizationId, string terminalId, string docterId,
			IEnumerable<string> packageIds,
			DateTime appointmentTime, string identityCardId, string firstName, string lastName, GenderType genderType,
			DateTime birthday, IEnumerable<MedicalHistory> medicalHistories)
		{
			var workOrderPatient = new WorkOrderPatientMessage(identityCardId, firstName, lastName, genderType, birthday);
			var medicalHistoryMessages = new List<WorkOrderPatientMedicalHistoryMessage>();
			if (medicalHistories != null)
			{
				foreach (var medicalHistory in medicalHistories)
				{
					medicalHistoryMessages.Add(new WorkOrderPatientMedicalHistoryMessage(medicalHistory.Id, identityCardId, medicalHistory.Description, medicalHistory.CreateTime));
				}
			}
			var createWorkOrderRequest = new CreateWorkOrderRequest(organizationId, terminalId, docterId,
				appointmentTime, packageIds, workOrderPatient, WorkOrderSource.User, _accountId, medicalHistoryMessages);
			var response = await _clientLeaf.SendAsync(createWorkOrderRequest, 10000);
			var createWorkOrderSuccess = CreateWorkOrderSuccess.Convert(response);
			if (createWorkOrderSuccess != null)
			{
				return new WorkOrder
				{
					Id = createWorkOrderSuccess.WorkOrderId,
					Number = createWorkOrderSuccess.Number,
					AppointmentTime = createWorkOrderSuccess.AppointmentTime,
					CreateTime = createWorkOrderSuccess.CreateTime
				};
			}

			throw new InvalidOperationException("CreateWorkOrder fail.");
		}

		/// <summary>
		/// Any result other than CCR.OK throws, without naming the code that came back.
		/// </summary>
		public async Task DeleteWorkOrderAsync(string workOrderId)
		{
			var removeWorkOrderRequest = new RemoveWorkOrderRequest(workOrderId);
			var response = await _clientLeaf.SendAsync(removeWorkOrderRequest, 10000);
			var result = ResultMessage.Convert(response);
			if (CCR.OK != result)
			{
				throw new InvalidOperationException($"DeleteWorkOrder");
			}
		}

		/// <summary>
		/// Three rejection codes are checked before the success conversion, so each gets its own
		/// exception message. Any other reply that does not convert to ModifyWorkOrderSuccess fails
		/// with UpdateWorkOrderFail. A null history list is sent as an empty one.
		/// </summary>
		public async Task UpdateWorkOrderAsync(string workOrderId, string terminalId, string docterId,
			IEnumerable<string> packageIds,
			DateTime appointmentTime, string identityCardId, string firstName, string lastName, GenderType genderType,
			DateTime birthday, IEnumerable<MedicalHistory> medicalHistories)
		{
			var workOrderPatient = new WorkOrderPatientMessage(identityCardId, firstName, lastName, genderType, birthday);
			var medicalHistoryMessages = new List<WorkOrderPatientMedicalHistoryMessage>();
			if (medicalHistories != null)
			{
				foreach (var medicalHistory in medicalHistories)
				{
					medicalHistoryMessages.Add(new WorkOrderPatientMedicalHistoryMessage(medicalHistory.Id, identityCardId, medicalHistory.Description, medicalHistory.CreateTime));
				}
			}
			var modifyWorkOrderRequest = new ModifyWorkOrderRequest(workOrderId, terminalId, docterId, appointmentTime,
				packageIds, workOrderPatient, medicalHistoryMessages);
			var response = await _clientLeaf.SendAsync(modifyWorkOrderRequest, 10000);
			var result = ResultMessage.Convert(response);
			if (result == CCR.WorkOrderIsNotInReadyState)
			{
				throw new InvalidOperationException($"WorkOrderIsNotInReadyState");
			}
			else if (result == CCR.OutOfWorkOrderNumber)
			{
				throw new InvalidOperationException($"OutOfWorkOrderNumber");
			}
			else if (result == CCR.TerminalAlreadyDeleted)
			{
				throw new InvalidOperationException($"TerminalAlreadyDeleted");
			}
			var success = ModifyWorkOrderSuccess.Convert(response);
			if (success == null)
			{
				throw new InvalidOperationException($"UpdateWorkOrderFail");
			}
		}

		public async Task<IEnumerable<ExamPackage>> GetAvailableExamPackagesAsync(string organizationId)
		{
			var loadDiagPkgByOrgIdRequest = new LoadDiagnosisPackagesRequest(organizationId, 0, 0, "");
			var response = await _clientLeaf.SendAsync(loadDiagPkgByOrgIdRequest, 10000);
			var success = LoadDiagnosisPackagesSuccess.Convert(response);
			if (success != null)
			{
				var examPackages = new List<ExamPackage>();
				foreach (var workOrderDiagPkgMessage in success.DiagnosisPackages)
				{
					// Unlike the packages built in GetWorkOrdersAsync, these take their
					// organization from the message and get no work order id, and their items get
					// no package id.
					var examPackage = new ExamPackage
					{
						Id = workOrderDiagPkgMessage.Id,
						Description = string.IsNullOrEmpty(workOrderDiagPkgMessage.Description)
							? workOrderDiagPkgMessage.Name
							: workOrderDiagPkgMessage.Description,
						OrganizationId = workOrderDiagPkgMessage.OrganizationId
					};
					foreach (var workOrderDiagItmMessage in workOrderDiagPkgMessage.DiagnosisItems)
					{
						var examItem = new ExamItem
						{
							Id = workOrderDiagItmMessage.Id,
							Description = string.IsNullOrEmpty(workOrderDiagItmMessage.Description)
								? workOrderDiagItmMessage.Name
								: workOrderDiagItmMessage.Description
						};
						examPackage.AddExamItem(examItem);
					}
					examPackages.Add(examPackage);
				}
				return examPackages;
			}

			throw new InvalidOperationException("Get Diagnosis Package By Organization Id fail.");
		}

		public async Task<IEnumerable<LocalUserAddress>> GetAvailableDoctors(string organizationId)
		{
			var usersByOrganizationRequest = new GetUsersByOrganizationRequest(organizationId);
			var response = await _clientLeaf.SendAsync(usersByOrganizationRequest, 10000);
			var success = GetUsersByOrganizationSuccess.Convert(response);
			if (success != null)
			{
				var userAddresses = new List<LocalUserAddress>();
				// Only the reply's DiagnosisDoctors list is mapped, copying the id and name
				// fields.
				foreach (var doctor in success.DiagnosisDoctors)
				{
					var userAddress = new LocalUserAddress
					{
						Id = doctor.Id,
						Name = doctor.Name,
						FirstName = doctor.FirstName,
						LastName = doctor.LastName
					};
					userAddresses.Add(userAddress);
				}
				return userAddresses;
			}

			throw new InvalidOperationException("Get doctors by organization id fail.");
		}

		/// <summary>
		/// Nothing to release; the leaf is supplied through Initialize and is not closed here.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
