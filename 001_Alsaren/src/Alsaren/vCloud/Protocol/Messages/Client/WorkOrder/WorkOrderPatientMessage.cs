/*
 * Represents the person being examined in a work order, and can be built in two shapes. The short
 * constructor writes an id, the names, the gender and an optional birthday. The full constructor
 * adds nationality, address, image bytes, image path and an optional expiry date. The message
 * constructor reads the four tags both shapes always write without any check, and reads every
 * other tag only when HasTag finds it, so messages built either way parse. Properties a
 * constructor does not set stay null.
 */
using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 检查人员
    /// </summary>
    /// <inheritdoc />
    public class WorkOrderPatientMessage : DictionaryMessage
    {
        /// <summary>
        /// 人员ID
        /// </summary>
        public string PatientId { get; }

        /// <summary>
        /// 检查人员姓名
        /// </summary>
        public string FirstName { get; }

        /// <summary>
        /// 名字
        /// </summary>
        public string LastName { get; }

        /// <summary>
        /// 性别
        /// </summary>
        /// <inheritdoc cref="GenderType"/>
        public GenderType GenderType { get; }

        /// <summary>
        /// 出生日期
        /// </summary>
        public DateTime? Birthday { get; }

        /// <summary>
        /// 民族
        /// </summary>
        public string Nationality { get; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// 患者图片保存地址
        /// </summary>
        public string ImagePath { get; }

        /// <summary>
        /// 患者图片
        /// </summary>
        public byte[] Image { get; }

        /// <summary>
        /// 过期日期
        /// </summary>
        public DateTime? ExpireDate { get; }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="genderType"></param>
        /// <param name="birthday"></param>
        public WorkOrderPatientMessage(
            string patientId,
            string firstName,
            string lastName,
            GenderType genderType,
            DateTime? birthday
        ) : base(WorkOrderTags.WorkOrderPatient)
        {
            // This shape leaves Nationality, Address, ImagePath, Image and ExpireDate null and
            // writes none of their tags, which is why the parser guards those reads with HasTag.
            PatientId = patientId;
            FirstName = firstName;
            LastName = lastName;
            GenderType = genderType;
            AddMessage(WorkOrderTags.PatientId, new StringElement(patientId));
            AddMessage(WorkOrderTags.FirstName, new StringElement(firstName));
            AddMessage(WorkOrderTags.LastName, new StringElement(lastName));
            AddMessage(WorkOrderTags.GenderType, new IntegerElement((int)genderType));
            // The Birthday tag is written only when a value exists. With a null birthday no tag is
            // written, and the parsed Birthday stays null.
            if (birthday != null)
            {
                Birthday = birthday;
                AddMessage(WorkOrderTags.Birthday, new DateTimeElement(birthday.GetValueOrDefault()));
            }
        }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="nationality"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="gender"></param>
        /// <param name="address"></param>
        /// <param name="cardId"></param>
        /// <param name="image"></param>
        /// <param name="imagePath"></param>
        /// <param name="birthday"></param>
        /// <param name="expiredDate"></param>
        public WorkOrderPatientMessage(
            string nationality,
            string firstName,
            string lastName,
            GenderType gender,
            string address,
            string cardId,
            byte[] image,
            string imagePath,
            DateTime? birthday,
            DateTime? expiredDate
        ) : base(WorkOrderTags.WorkOrderPatient)
        {
            // cardId is stored as PatientId and written under the PatientId tag, so on the reading
            // side it comes back as PatientId.
            Nationality = nationality;
            FirstName = firstName;
            LastName = lastName;
            GenderType = gender;
            // Birthday is assigned without a check here, while the short constructor assigns it
            // inside its if; a null input leaves the property null either way.
            Birthday = birthday;
            Address = address;
            PatientId = cardId;
            ExpireDate = expiredDate;
            Image = image;
            ImagePath = imagePath;

            AddMessage(WorkOrderTags.Nationality, new StringElement(nationality));
            AddMessage(WorkOrderTags.FirstName, new StringElement(firstName));
            AddMessage(WorkOrderTags.LastName, new StringElement(lastName));
            AddMessage(WorkOrderTags.GenderType, new IntegerElement((int)gender));
            AddMessage(WorkOrderTags.Address, new StringElement(address));
            AddMessage(WorkOrderTags.PatientId, new StringElement(cardId));
            // The image bytes are wrapped in a ByteBuffer inside a BufferElement, and the reading
            // side gets them back with GetBytes.
            AddMessage(WorkOrderTags.PatientImage, new BufferElement(new ByteBuffer(image)));
            AddMessage(WorkOrderTags.PatientImagePath, new StringElement(imagePath));
            // Both dates are optional on the wire: each tag is written only when its value is
            // present.
            if (birthday != null)
            {
                AddMessage(WorkOrderTags.Birthday, new DateTimeElement(birthday.GetValueOrDefault()));
            }

            if (expiredDate != null)
            {
                AddMessage(WorkOrderTags.ExpireDate, new DateTimeElement(expiredDate.GetValueOrDefault()));
            }
        }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="message"></param>
        public WorkOrderPatientMessage(Message message) : base(message)
        {
            // These four tags are written by both constructors, so they are read without a HasTag
            // check.
            PatientId = GetElement<StringElement>(WorkOrderTags.PatientId).Value;
            FirstName = GetElement<StringElement>(WorkOrderTags.FirstName).Value;
            LastName = GetElement<StringElement>(WorkOrderTags.LastName).Value;
            GenderType = (GenderType)GetElement<IntegerElement>(WorkOrderTags.GenderType).Value;
            // Each optional field is read only when its tag exists. A missing tag leaves the
            // property null, which matches what the short constructor produces.
            if (HasTag(WorkOrderTags.Birthday))
            {
                Birthday = GetElement<DateTimeElement>(WorkOrderTags.Birthday).Value;
            }

            if (HasTag(WorkOrderTags.ExpireDate))
            {
                ExpireDate = GetElement<DateTimeElement>(WorkOrderTags.ExpireDate).Value;
            }

            if (HasTag(WorkOrderTags.Nationality))
            {
                Nationality = GetElement<StringElement>(WorkOrderTags.Nationality).Value;
            }

            if (HasTag(WorkOrderTags.Address))
            {
                Address = GetElement<StringElement>(WorkOrderTags.Address).Value;
            }

            if (HasTag(WorkOrderTags.PatientImagePath))
            {
                ImagePath = GetElement<StringElement>(WorkOrderTags.PatientImagePath).Value;
            }

            if (HasTag(WorkOrderTags.PatientImage))
            {
                // GetBytes turns the buffer back into the byte array that the full constructor
                // wrapped.
                Image = GetElement<BufferElement>(WorkOrderTags.PatientImage).Value.GetBytes();
            }
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <see cref="WorkOrderPatientMessage"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static new WorkOrderPatientMessage Convert(Message message)
        {
            // Any tag other than WorkOrderPatient yields null, and WorkOrderMessage's Patient then
            // stays null.
            return message.Tag == WorkOrderTags.WorkOrderPatient ? new WorkOrderPatientMessage(message) : null;
        }
    }
}
