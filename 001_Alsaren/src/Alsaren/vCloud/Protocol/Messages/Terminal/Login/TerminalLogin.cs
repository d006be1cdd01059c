/*
 * Terminal-specific versions of the shared login and logoff messages. Each subclass only passes
 * its constructor arguments through to its base message and adds nothing of its own. The one
 * exception is TerminalLogoffRequest, which always passes LoginType.Terminal, so its callers
 * cannot choose the login type.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Login {
    class TerminalLoginRequest : LoginRequest {
        public TerminalLoginRequest(string name, string password, LoginSource source, LoginType type, bool force = false) : base(
            name, password, source, type, force) {
        }
    }

    class TerminalLoginResult : LoginResult {
        public TerminalLoginResult(LoginStatus status, string accountId, string accountSessionId) : base(status, accountId,
             accountSessionId) {
        }
    }

    class TerminalLogoffRequest : LogoffRequest {
        public TerminalLogoffRequest(string name, string password, LoginSource source) : base(name, password, source,
            LoginType.Terminal) {
        }
    }

    class TerminalLogoffResult : LogoffResult {
        public TerminalLogoffResult(LogoffStatus status) : base(status) {
        }
    }
}
