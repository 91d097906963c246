/*
 * Stamps service that holds no stamps: every FindStamps overload returns at once and leaves the
 * caller's result list exactly as passed, neither cleared nor filled. It also implements the
 * framework service interface, so it can be registered wherever a stamps service is expected.
 */
using System.Collections.Generic;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    public class NullStampManager : IUIStampsService, Cyrotor.Framework.IService
    {
        public void FindStamps(int keyGuid, ref List<UIComponent> result)
        {
        }

        public void FindStamps(StaticString key, ref List<UIComponent> result)
        {
        }

        public void FindStamps(int keyGuid, StaticString[] tags, ref List<UIComponent> result)
        {
        }

        public void FindStamps(int keyGuid, StaticString tag, ref List<UIComponent> result)
        {
        }

        public void FindStamps(StaticString key, StaticString[] tags, ref List<UIComponent> result)
        {
        }

        public void FindStamps(StaticString key, StaticString tag, ref List<UIComponent> result)
        {
        }
    }
}
