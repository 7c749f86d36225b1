/*
 * Exposes one lazily created handler keyed by Messages, which other classes reach through Instance
 * to add and remove listeners.
 */
namespace Scripts.Core.Message
{
    public class MessageHandler : MessageHandlerDelegate<Messages>{
      
        private static MessageHandler m_instance;

        public static MessageHandler Instance{
            get{
                if(m_instance == null){
                    m_instance = new MessageHandler();
                }
                return m_instance;
            }
        }
    }
}
