/*
 * Groups course view models under one label and sort time, and keeps Courses ordered in sections
 * by state: Started first, then NotStarted, then HasEnded, with Overdue last. Within each section,
 * later start times come first. Adding and removing both run their changes through the main
 * dispatcher, and the group's visibility follows whether it holds courses.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    // All courses must be added or removed through the main dispatcher to make sure
    // the operation runs on the main thread.
    internal class CourseGroupViewModel : ViewModel
    {
        private readonly IPlatformManager _platformManager;

        public ObservableCollection<AbstractCourseViewModel> Courses { get; }

        public string GroupDescription { get; }

        public DateTime SortTime { get; }

        public CourseGroupViewModel(string groupDescription, DateTime sortTime)
        {
            GroupDescription = groupDescription;
            SortTime = sortTime;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            Courses = new ObservableCollection<AbstractCourseViewModel>();
        }

        /// <summary>
        /// Only the removal and the visibility update are dispatched; the lookup itself runs on the
        /// calling thread. Removing the last course hides the group, and an unknown id does
        /// nothing.
        /// </summary>
        public void RemoveCourse(string courseId)
        {
            var removedCourse = Courses.FirstOrDefault(c => c.Id == courseId);
            if (removedCourse != null)
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Courses.Remove(removedCourse);
                    if (!Courses.Any())
                        IsVisible = false;
                });
        }

        /// <summary>
        /// Places the course by its state. It is inserted before the first course of the same state
        /// whose start time is not later than its own, which keeps that section in descending start
        /// order. If there is no such course, it goes to the end of its section, found by counting
        /// the courses in this and earlier sections. Example: with [Started 10:00, NotStarted
        /// 12:00, NotStarted 9:00], adding NotStarted 10:00 lands at index 2, before the 9:00
        /// entry. Adding NotStarted 8:00 finds no match and goes to index 3, the count of Started
        /// and NotStarted courses.
        /// </summary>
        public void AddCourse(AbstractCourseViewModel course)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // The group is made visible before the state check, so this also happens for a
                // HasCanceled course, which is not added.
                IsVisible = true;
                switch (course.State)
                {
                    case CourseState.Started:
                    {
                        var existNotStartedCourse = Courses
                            .FirstOrDefault(c => c.State == CourseState.Started && c.StarTime <= course.StarTime);
                        if (existNotStartedCourse == null)
                        {
                            // Started is the first section, so its end index equals the number of
                            // Started courses.
                            var insertIndex = Courses.Count(c => c.State == CourseState.Started);
                            Courses.Insert(insertIndex, course);
                        }
                        else
                        {
                            var insertIndex = Courses.IndexOf(existNotStartedCourse);
                            Courses.Insert(insertIndex, course);
                        }
                        break;
                    }
                    case CourseState.NotStarted:
                    {
                        var existNotStartedCourse = Courses
                            .FirstOrDefault(c => c.State == CourseState.NotStarted && c.StarTime <= course.StarTime);
                        if (existNotStartedCourse == null)
                        {
                            var insertIndex = Courses.Count(c =>
                                c.State == CourseState.NotStarted || c.State == CourseState.Started);
                            Courses.Insert(insertIndex, course);
                        }
                        else
                        {
                            var insertIndex = Courses.IndexOf(existNotStartedCourse);
                            Courses.Insert(insertIndex, course);
                        }
                        break;
                    }
                    case CourseState.HasEnded:
                    {
                        var existNotStartedCourse = Courses
                            .FirstOrDefault(c => c.State == CourseState.HasEnded && c.StarTime <= course.StarTime);
                        if (existNotStartedCourse == null)
                        {
                            var insertIndex = Courses.Count(c =>
                                c.State == CourseState.NotStarted || c.State == CourseState.Started ||
                                c.State == CourseState.HasEnded);
                            Courses.Insert(insertIndex, course);
                        }
                        else
                        {
                            var insertIndex = Courses.IndexOf(existNotStartedCourse);
                            Courses.Insert(insertIndex, course);
                        }
                        break;
                    }
                    case CourseState.Overdue:
                    {
                        var existNotStartedCourse = Courses
                            .FirstOrDefault(c => c.State == CourseState.Overdue && c.StarTime <= course.StarTime);
                        if (existNotStartedCourse == null)
                        {
                            // Overdue is the last section, so a course with no earlier-or-equal
                            // Overdue match is appended to the end of the whole collection.
                            Courses.Add(course);

                        }
                        else
                        {
                            var insertIndex = Courses.IndexOf(existNotStartedCourse);
                            Courses.Insert(insertIndex, course);
                        }
                        break;
                    }
                    case CourseState.HasCanceled:
                        break;
                }
            });
        }
    }
}
