/*
 * Holds one pending request id. Take atomically returns it and resets it to zero, so each request
 * is handled once.
 */
using System.Threading;
namespace ZenveRix.FishEye {
  class Request {
    private int m_Request;
    public RequestId Take(){
      return (RequestId)Interlocked.Exchange(ref m_Request,0);
    }
    public void Make(RequestId request){
      Interlocked.Exchange(ref m_Request,(int)request);
    }
    public Request() {
      m_Request=0;
    }
  }
}
