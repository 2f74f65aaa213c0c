using Newtonsoft.Json;
using Melvator;
using Melvator.Log;
using Melvator.Schema;

namespace Melvator.Context {
    public class BaseSessionContext {
        public BaseSessionContext(UserSchema user) {
            this.User = user;
            this.DeactivateAccount = false;
            this.FullSync = false;
            this.RdbLogContext = new NullRdbLogContext();
        }

        public UserSchema User { get; set; }
        public bool DeactivateAccount { get; set; }

        // 가급적 플래그를 설정하지 않고 바로 저장해주는 것으로 하고,
        // 서버-클라 sync를 전체로 보내거나, 명시적으로 sync를 해줄 경우에만 사용
        public bool FullSync { get; set; }

        [JsonIgnore]
        public IRdbLogger RdbLogContext { get; protected set; }
        
    }
}
