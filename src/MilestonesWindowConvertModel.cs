/*
 * Groups six MilestonesWindowSegment objects, one per property. Each is created on first read and
 * reused afterwards, so every read of a property returns the same instance. There are no setters,
 * so callers fill the segments in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MilestonesWindowConvertModel
    {
        /// <summary>
        /// Each backing field stays null until its matching getter runs.
        /// </summary>
        private MilestonesWindowSegment _sittingwsSegment;
        private MilestonesWindowSegment _standingwaSegment;
        private MilestonesWindowSegment _crawlinghkSegment;
        private MilestonesWindowSegment _walkingwaSegment;
        private MilestonesWindowSegment _standingSegment;
        private MilestonesWindowSegment _walkingSegment;

        /// <summary>
        /// The constructor creates nothing; segments appear only when first read.
        /// </summary>
        public MilestonesWindowConvertModel()
        {
        }

        /// <summary>
        /// This getter and the five below share the same create-on-read pattern, each with its own
        /// field.
        /// </summary>
        public MilestonesWindowSegment SittingwsSegment
        {
            get
            {
                if (_sittingwsSegment == null)
                {
                    _sittingwsSegment = new MilestonesWindowSegment();
                }
                return _sittingwsSegment;
            }
        }

        public MilestonesWindowSegment StandingwaSegment
        {
            get
            {
                if (_standingwaSegment == null)
                {
                    _standingwaSegment = new MilestonesWindowSegment();
                }
                return _standingwaSegment;
            }
        }

        public MilestonesWindowSegment CrawlinghkSegment
        {
            get
            {
                if (_crawlinghkSegment == null)
                {
                    _crawlinghkSegment = new MilestonesWindowSegment();
                }
                return _crawlinghkSegment;
            }
        }

        public MilestonesWindowSegment WalkingwaSegment
        {
            get
            {
                if (_walkingwaSegment == null)
                {
                    _walkingwaSegment = new MilestonesWindowSegment();
                }
                return _walkingwaSegment;
            }
        }

        public MilestonesWindowSegment StandingSegment
        {
            get
            {
                if (_standingSegment == null)
                {
                    _standingSegment = new MilestonesWindowSegment();
                }
                return _standingSegment;
            }
        }

        public MilestonesWindowSegment WalkingSegment
        {
            get
            {
                if (_walkingSegment == null)
                {
                    _walkingSegment = new MilestonesWindowSegment();
                }
                return _walkingSegment;
            }
        }
    }
}
