/*
 * Requests a video reward and hands the dropped items to onSuccess, or calls onError, which takes
 * no arguments.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement
{
    public interface IAdvertisementService
    {
        void GetVideoReward(Action<List<GIItemDropEntity>> onSuccess, Action onError);
    }
}
