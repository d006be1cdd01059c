using System;

/// <summary>
/// 外来证信息
/// </summary>
namespace Alsaren.Infrastructure
{

    /// <summary>
    /// [Serializable] lets binary serialization copy every property with the card, including the
    /// raw ImageBytes array.
    /// </summary>
    [Serializable]
    public class CardInfo
    {
        /// <summary>
        /// 身份证号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        public DateTime Birthday { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public IDGenderType Gender { get; set; }

        /// <summary>
        /// 住址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 签发机关
        /// </summary>
        public string SignAddress { get; set; }

        /// <summary>
        /// 民族
        /// </summary>
        public string People { get; set; }

        /// <summary>
        /// 终端编号
        /// </summary>
        public string SamId { get; set; }

        /// <summary>
        /// 有效期开始
        /// </summary>
        public DateTime ValidDateFrom { get; set; }

        /// <summary>
        /// 有效期结束
        /// </summary>
        public DateTime ValidDateTo { get; set; }

        /// <summary>
        /// 图片流
        /// </summary>
        public byte[] ImageBytes { get; set; }

        public override string ToString()
        {
            // Only Id, Name and Address are joined with '|'. A null member formats as empty text,
            // so a card with no address gives "Id|Name|". Dates, gender and image are left out.
            return string.Format("{0}|{1}|{2}", Id, Name, Address);
        }
    }
}
