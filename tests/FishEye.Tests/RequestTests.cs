/*
 * Checks that Request hands out each request exactly once, with 0 meaning no request, and that the
 * pane's request names are the same values as the handler names.
 */
using ZenveRix.FishEye;
using Xunit;

namespace FishEye.Tests
{
    public class RequestTests
    {
        [Fact]
        public void RequestIsHandedOutOnceAndZeroIsNone()
        {
            var request = new Request();
            Assert.Equal(0, (int)request.Take());
            request.Make(RequestId.SINGLE_CAMERA_SHOT);
            // SINGLE_CAMERA_SHOT comes back as makeScene, so both names share one value; the Take
            // after it gives 0 again.
            Assert.Equal(RequestId.makeScene, request.Take());
            Assert.Equal(0, (int)request.Take());
        }

        [Fact]
        public void PaneNamesMeanTheHandlerNames()
        {
            Assert.Equal(RequestId.updateLocation, RequestId.SET_FROM_PROJECTION_COORDINATES);
            Assert.Equal(RequestId.showShotpoints, RequestId.SET_SHOTPOINTS_VISABLE);
            Assert.Equal(RequestId.hideShotpoints, RequestId.SET_SHOTPOINTS_INVISABLE);
            Assert.Equal(RequestId.clearShotpoints, RequestId.CLEAR_SHOTPOINTS);
            Assert.Equal(RequestId.pickShotpoint, RequestId.SET_SHOTPOINT);
            Assert.Equal(RequestId.pickShotpoints, RequestId.SET_MANY_SHOTPOINTS);
            Assert.Equal(RequestId.openCameraSelectionDialog, RequestId.SELECT_CAMERAS);
            Assert.Equal(RequestId.readCamerasFromShapshotsDir, RequestId.SELECT_CAMERAS2);
            Assert.Equal(RequestId.openFolder, RequestId.OPEN_IMAGEVIEW_DIALOG);
            // clearShotpoints is 1, the first value after 0, which means none.
            Assert.Equal(1, (int)RequestId.clearShotpoints);
        }
    }
}
