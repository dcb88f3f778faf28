/*
 * Wraps a DirectSound audio renderer COM object as a Filter named "DirectSound Audio Renderer". If
 * creating the object throws, the error is rethrown as a DirectShowException with code -1 and the
 * original kept as the inner exception.
 */
using System;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    public sealed class AudioRendererFilter : Filter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioRendererFilter"/> class.
        /// </summary>
        public AudioRendererFilter()
        {
            Internal.IBaseFilter baseFilter;
            try
            {
                baseFilter = new DirectSoundAudioRenderer() as Internal.IBaseFilter;
            }
            catch (Exception ex)
            {
                throw new DirectShowException(-1, "Failed to create Direct Sound audio device.", ex);
            }
            this.Initialize(baseFilter, "DirectSound Audio Renderer");
        }
    }
}
