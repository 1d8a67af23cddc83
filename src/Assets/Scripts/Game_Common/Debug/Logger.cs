/*
 * Routes notice, warning and error text through the shared Instance to whichever ILogTarget
 * Initialize last set. While no target is set, each call does nothing. Calling Initialize again
 * swaps the target, and passing null clears it.
 */
namespace TELRELIN.Debug.Loggers
{
    public interface ILogTarget
    {
        void Notice(string message);
        void Warning(string message);
        void Error(string message);
    }

    public class Logger
    {
        public static readonly Logger Instance = new Logger();

        private ILogTarget m_Target = null;

        public void Initialize(ILogTarget target)
        {
            m_Target = target;
        }

        public void Notice(string message)
        {
            if (m_Target != null) m_Target.Notice(message);
        }

        public void Warning(string message)
        {
            if (m_Target != null) m_Target.Warning(message);
        }

        public void Error(string message)
        {
            if (m_Target != null) m_Target.Error(message);
        }
    }
}
