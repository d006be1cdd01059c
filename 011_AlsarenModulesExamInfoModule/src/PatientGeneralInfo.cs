/*
 * Keeps a patient's height and weight and derives body surface area from them each time BSA is
 * read. Setting either input announces both that input and BSA, so a view bound to BSA re-reads it
 * and gets a freshly computed value. The _bsa field only holds the last result and is overwritten
 * on every read, so it never goes stale.
 */
using System;
using System.Linq.Expressions;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Patient Information for general (non-GYN, non-OB, non-Ultrasound).
    /// </summary>
    public class PatientGeneralInfo : NotificationObject
    {
        private double? _height;
        private double? _weight;
        private double? _bsa;

        /// <summary>
        /// Body Surface Area.
        /// </summary>
        public double? BSA
        {
            get
            {
                // With weight and height the two-input formula is used, with weight alone the
                // weight-only formula, and without weight BSA is null even when height is known.
                if (Weight.HasValue)
                {
                    if (Height.HasValue)
                    {
                        _bsa = CalculateBSA(Weight.Value, Height.Value);
                    }
                    else
                    {
                        _bsa = CalculateBSA2(Weight.Value);
                    }
                }
                else
                {
                    _bsa = null;
                }

                return _bsa;
            }
        }

        public double? Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
                RaisePropertyChanged(()=>Height);
                // BSA is announced as well because its value depends on height.
                RaisePropertyChanged(()=>BSA);
            }
        }

        public double? Weight
        {
            get
            {
                return _weight;
            }

            set
            {
                _weight = value;
                RaisePropertyChanged(()=>Weight);
                // BSA is announced as well because its value depends on weight.
                RaisePropertyChanged(()=>BSA);
            }
        }           

#region Utilities
        /// <summary>
        /// Calculate Body Surface Area from weight & height.
        /// </summary>
        /// <param name="weight">in kilogram (kg)</param>
        /// <param name="height">in centimeter (cm)</param>
        private static double CalculateBSA(double weight, double height)
        {
            // Example: 70 kg and 170 cm give 0.007184 × 70^0.425 × 170^0.725 ≈ 0.007184 × 6.08 ×
            // 41.4 ≈ 1.81.
            return 0.007184f * Math.Pow(weight, 0.425f) * Math.Pow(height, 0.725f);
        }

        /// <summary>
        /// Calculate Body Surface Area from weight.
        /// </summary>
        private static double CalculateBSA2(double weight)
        {
            // Example: 70 kg gives 0.1 × 70^0.667 ≈ 0.1 × 17.0 ≈ 1.70.
            return 0.1f * Math.Pow(weight, 0.667f);
        }
#endregion
    }
}
