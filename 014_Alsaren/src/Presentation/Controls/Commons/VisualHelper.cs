/*
 * Extension helpers that treat touch and mouse as one InputDevice for position, capture and
 * captured-element queries. They also hit-test an element's visual tree and list the devices
 * captured to an element. Devices other than TouchDevice and MouseDevice are rejected with
 * InvalidOperationException. Mouse calls go through the static Mouse class instead of the passed
 * device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Alsaren.Presentation.Controls.Commons
{
    public static class VisualHelper
    {
        private static bool IsValidInputDevice(InputDevice inputDevice)
        {
            return inputDevice is TouchDevice || inputDevice is MouseDevice;
        }

        private static bool IsValidInputElement(IInputElement e)
        {
            DependencyObject dependencyObject = e as DependencyObject;
            // A null or non-DependencyObject element fails every test here, so GetPosition throws
            // for a null relativeTo.
            return dependencyObject is UIElement || dependencyObject is UIElement3D || dependencyObject is ContentElement;
        }

        /// <summary>
        /// Gets the position of the inputDevice relative to the element specified.
        /// </summary>
        /// <param name="inputDevice"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public static Point GetPosition(this InputDevice inputDevice, IInputElement relativeTo)
        {
            if (!IsValidInputDevice(inputDevice))
            {
                throw new InvalidOperationException("inputDevice is invalid!");
            }
            
            if (!IsValidInputElement(relativeTo))
            {
                throw new InvalidOperationException("inputElement is invalid!");
            }

            var touchDevice = inputDevice as TouchDevice;
            if (touchDevice != null)
            {
                return touchDevice.GetTouchPoint(relativeTo).Position;
            }
            // Any MouseDevice is answered with Mouse.GetPosition, the primary mouse's position,
            // not the specific device passed in.
            return Mouse.GetPosition(relativeTo);
        }

        public static IInputElement GetCaptured(this InputDevice inputDevice)
        {
            if (!IsValidInputDevice(inputDevice))
            {
                throw new InvalidOperationException("inputDevice is invalid!");
            }

            var touchDevice = inputDevice as TouchDevice;
            if (touchDevice != null)
            {
                return touchDevice.Captured;
            }
            return Mouse.Captured;
        }

        /// <summary>
        /// Uses CaptureMode.Element, so only the element itself, not its subtree, receives the
        /// captured input.
        /// </summary>
        public static bool Capture(this InputDevice inputDevice, IInputElement element)
        {
            return Capture(inputDevice, element, CaptureMode.Element);
        }

        /// <summary>
        /// Unlike GetPosition, the element is not validated here; it goes straight to
        /// TouchDevice.Capture or Mouse.Capture.
        /// </summary>
        private static bool Capture(this InputDevice inputDevice, IInputElement element, CaptureMode captureMode)
        {
            if (!IsValidInputDevice(inputDevice))
            {
                throw new InvalidOperationException("inputDevice is invalid!");
            }

            var touchDevice = inputDevice as TouchDevice;
            if (touchDevice != null)
            {
                return touchDevice.Capture(element, captureMode);
            }
            return Mouse.Capture(element, captureMode);
        }

        public static bool IsWithinElementBounds(UIElement element, Point relativePosition)
        {
            return FindHitTestableDescendant(element, relativePosition) != null;
        }

        private static UIElement FindHitTestableDescendant(UIElement element, Point relativePosition)
        {
            HitTestResult result = null;
            // Hit results arrive from the topmost visual down. The callback stops at the first
            // UIElement with IsHitTestVisible true and skips visuals that are not UIElements.
            VisualTreeHelper.HitTest(
                element,
                null,
                candidate =>
                {
                    if (candidate != null)
                    {
                        var uiElement = candidate.VisualHit as UIElement;
                        if (uiElement != null && uiElement.IsHitTestVisible)
                        {
                            result = candidate;
                            return HitTestResultBehavior.Stop;
                        }
                    }

                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(relativePosition)
            );
            return result != null ? result.VisualHit as UIElement : null;
        }

        /// <summary>
        /// This is an iterator, so the null check and exception happen only when the sequence is
        /// first enumerated, not when the method is called.
        /// </summary>
        public static IEnumerable<InputDevice> GetInputDevicesCaptured(this DependencyObject element)
        {
            if (element == null)
            {
                throw new InvalidOperationException("element is invalid!");
            }
            foreach (TouchDevice touchDevice in GetTouchesCaptured(element))
            {
                yield return touchDevice;
            }
            // Touch devices come first. The primary mouse is added only while it is captured to
            // this element and its left button is held down.
            if (Mouse.Captured == element && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                yield return Mouse.PrimaryDevice;
            }
        }

        private static IEnumerable<TouchDevice> GetTouchesCaptured(DependencyObject element)
        {
            return Invoke(element,
                d => d.TouchesCaptured,
                d => d.TouchesCaptured,
                d => d.TouchesCaptured);
        }

        private static T Invoke<T>(
           DependencyObject d,
           Func<UIElement, T> uiElementAccessor,
           Func<UIElement3D, T> uiElement3DAccessor,
           Func<ContentElement, T> contentElementAccessor)
        {
            // The element kinds are tried in the order UIElement, UIElement3D, ContentElement. Any
            // other DependencyObject yields default(T), which is null for reference types.
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                return uiElementAccessor(uiElement);
            }

            UIElement3D uiElement3D = d as UIElement3D;
            if (uiElement3D != null)
            {
                return uiElement3DAccessor(uiElement3D);
            }

            ContentElement contentElement = d as ContentElement;
            if (contentElement != null)
            {
                return contentElementAccessor(contentElement);
            }

            return default(T);
        }
    }
}
