namespace Alvario.Modules.CrossPromotion
{
    using System;
    using Alvario.Modules.Core;

    /// <summary>
    /// What the game uses of the cross-promotion module: who is playing which game, and the
    /// pop-up that opens on request and tells when it was closed.
    /// </summary>
    public interface ICrossPromotionModule : IModule
    {
        event Action OnCloseCrossPromotion;

        void SetUserID(int userID);

        void SetGameID(int gameID);

        void OpenCrossPromotion();
    }
}
