/*
 * Shared person model with change-notifying name, gender and birth-date properties, with age kept
 * in step with the birth date. Setting BirthDay recomputes the stored age. Setting Age while a
 * birth date is known shifts the birth date instead, so both stay consistent; without a birth date
 * Age is stored as given. Name setters trim input through Utility.TrimInput and also announce
 * FullName, whose word order depends on the Language system setting.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ExamInfoModule
{
    public abstract class PersonBase : NotificationObject
    {
        public static readonly int MaxAge = 200;

        private DateTime? _birthDay;
        private string _familyName;
        private string _firstName;
        private bool? _isMale;
        private string _middleName;

        /// <summary>
        /// Raw age value; setting it directly raises no notification, whereas Age and BirthDay do.
        /// </summary>
        public int? DbAge { get; set; }

        public int? Age
        {
            get { return DbAge; }
            set
            {
                // With a known birth date the year of birth is moved by the difference, so a
                // person now 30 set to 25 gets the birth date plus 5 years. The BirthDay setter
                // then recomputes DbAge and raises Age. The kind is relabelled as UTC without
                // converting the time.
                if (BirthDay.HasValue && value.HasValue)
                {
                    var birthDay = BirthDay.Value;
                    var nowAge = CalculateAge(birthDay, DateTime.UtcNow);
                    BirthDay = DateTime.SpecifyKind(birthDay.AddYears(nowAge - value.Value), DateTimeKind.Utc);
                }
                else
                {
                    DbAge = value;
                    RaisePropertyChanged("Age");
                }
            }
        }

        public DateTime? BirthDay
        {
            get { return _birthDay; }
            set
            {
                // Only a real change recomputes DbAge against the current UTC date and notifies
                // both BirthDay and Age; a null birth date clears the age.
                if (value != _birthDay)
                {
                    _birthDay = value;

                    if (_birthDay.HasValue)
                    {
                        DbAge = CalculateAge(_birthDay.Value, DateTime.UtcNow);
                    }
                    else
                    {
                        DbAge = null;
                    }

                    RaisePropertyChanged("BirthDay");
                    RaisePropertyChanged("Age");
                }
            }
        }

        public string FamilyName
        {
            get { return _familyName; }
            set
            {
                string realValue = Utility.TrimInput(value);
                if (realValue != _familyName)
                {
                    _familyName = realValue;
                    RaisePropertyChanged("FamilyName");
                    RaisePropertyChanged(() => FullName);
                }
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                string realValue = Utility.TrimInput(value);
                if (realValue != _firstName)
                {
                    _firstName = realValue;
                    RaisePropertyChanged("FirstName");
                    RaisePropertyChanged(() => FullName);
                }
            }
        }

        public string FullName
        {
            get
            {
                // With the Language setting "Chinese" the family name comes first with no space
                // and the middle name is left out. Otherwise, or when no settings service is
                // registered, the name is first, middle, family joined by spaces and trimmed at
                // the ends.
                var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    var language = systemSettingManager.Parameters["Language"].GetAsString();
                    if (language == "Chinese")
                        return FamilyName + FirstName;
                }

                return string.Format("{0} {1} {2}", FirstName, MiddleName, FamilyName).Trim();
            }
        }

        public GenderType Gender
        {
            // Maps the three-state IsMale: null is NotSelected, true is Male, false is Female.
            get
            {
                var gender = GenderType.NotSelected;
                if (IsMale.HasValue)
                {
                    if (IsMale.Value)
                    {
                        gender = GenderType.Male;
                    }
                    else
                    {
                        gender = GenderType.Female;
                    }
                }

                return gender;
            }
            set
            {
                switch (value)
                {
                    case GenderType.Male:
                        IsMale = true;
                        break;
                    case GenderType.Female:
                        IsMale = false;
                        break;
                    case GenderType.NotSelected:
                    default:
                        IsMale = null;
                        break;
                }
            }
        }

        public bool? IsMale
        {
            get { return _isMale; }
            set
            {
                // Gender is derived from IsMale, so both are announced together.
                if (value != _isMale)
                {
                    _isMale = value;
                    RaisePropertyChanged("IsMale");
                    RaisePropertyChanged("Gender");
                }
            }
        }

        public string MiddleName
        {
            get { return _middleName; }
            set
            {
                string realValue = Utility.TrimInput(value);
                if (realValue != _middleName)
                {
                    _middleName = realValue;
                    RaisePropertyChanged("MiddleName");
                    RaisePropertyChanged(() => FullName);
                }
            }
        }

        /// <summary>
        /// Takes the calendar-year difference and subtracts one if this year's birthday has not
        /// passed. Under the zh-cn UI culture the birthday itself also counts as not passed, so on
        /// that day the result is one lower than under other cultures. A negative age or one above
        /// MaxAge becomes 0.
        /// </summary>
        public static int CalculateAge(DateTime birthDate, DateTime now)
        {
            var age = now.Year - birthDate.Year;
            if (string.Equals("zh-cn", CultureInfo.CurrentUICulture.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (now.Month < birthDate.Month || (now.Month == birthDate.Month && now.Day <= birthDate.Day))
                {
                    age--;
                }
            }
            else
            {
                if (now.Month < birthDate.Month || (now.Month == birthDate.Month && now.Day < birthDate.Day))
                {
                    age--;
                }
            }

            if (age < 0 || age > MaxAge)
            {
                age = 0;
            }

            return age;
        }
    }
}
