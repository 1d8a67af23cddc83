/*
 * Runs a list of tasks kept sorted by ascending Priority and forwards each Unity frame callback to
 * every task not flagged as released. It also routes messages to tasks by id, by type or to all of
 * them. Awake must run before anything else, because it creates the list and the queue. Releasing
 * a task only sets a flag: flagged tasks get OnRelease and are unlinked at the end of LateUpdate,
 * after which messages queued with SendMessage are delivered. PostMessage delivers at once
 * instead.
 */
using System;
using System.Collections.Generic;
using TELRELIN.Tasks.Base;

namespace TELRELIN.Tasks
{
    /// <summary>
    /// タスクの管理クラス
    /// </summary>
    public class TaskScheduler
    {
        private const int taskCapacity = 100;

        /// <summary>
        /// Ids start at 1 and 0 is never handed out, because a message with TargetTaskId 0 is
        /// routed by type instead of by id.
        /// </summary>
        private uint NextTaskID=0x00000001;

        public TaskScheduler( GameMainObject parent )
        {
            Parent        = parent; 
            NextTaskID    = 0x00000001;
        }
        
        private LinkedList<Task>     TaskPriorityList { get; set; }
        
        private Queue<Message>       MessageQueue   { get; set; }
        
        private GameMainObject       Parent         { get; set; }
        
        private delegate void UpdateFunc( Task task );

        public void Awake()
        {
            // Created here, not in the constructor, so every other method depends on Awake having
            // been called first.
            TaskPriorityList = new LinkedList<Task>();
            // 100 is only the queue's initial capacity; the queue grows past it.
            MessageQueue   = new Queue<Message>( taskCapacity );
            
            
        }


        public void Start()
        {
            // A released task is skipped but stays in the list until LateUpdate removes it.
            // Because the walk follows node.Next, a task added during the walk is visited in the
            // same pass only if its priority places it after the current node.
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( !node.Value.IsReleased )
                {
                    node.Value.Start();
                }
            }
        }

        public void FixedUpdate()
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( !node.Value.IsReleased )
                {
                    node.Value.FixedUpdate();
                }
            }
            
        
        }

        public void Update()
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( !node.Value.IsReleased )
                {
                    node.Value.Update();
                }
            }
        }

        public void LateUpdate()
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( !node.Value.IsReleased )
                {
                    node.Value.LateUpdate();
                }
            }
            
            // Removal runs after all LateUpdate calls and before the queued messages, so deferred
            // messages reach only tasks still in the list.
            RemoveFinishedOrExpiredTasks();
            
            // Count is checked on every turn, so a message a handler enqueues during this loop is
            // delivered in the same drain; the handlers' return values are dropped.
            while( MessageQueue.Count > 0 )
            {
                PostMessage( MessageQueue.Dequeue() );
            }

        }
        
       /// <summary>
       /// タスクを登録する
       /// </summary>
       /// <param name="task">Task.</param> 
       public uint AddTask( Task task )
        {
            LinkedListNode<Task> node = TaskPriorityList.First;
            
            // On wraparound, after id 0xFFFFFFFF is handed out, ++ yields 0, which is skipped, so
            // the next id is 1.
            task.TaskId = NextTaskID;
            ++NextTaskID;
            if( NextTaskID == 0x00000000 )
            {
                ++NextTaskID;
            }
            
            for( ;node != null; node = node.Next )
            {
                // Strictly greater keeps equal priorities in the order they were added. With
                // priorities 10, 50, 50, 90, a new 50 goes after both existing 50s and before 90.
                // Lower values therefore run earlier each frame.
                if( node.Value.Priority > task.Priority ) 
                {
                    TaskPriorityList.AddBefore( node, task );
                    // OnAddTask runs after the task is linked, so the task can already be found
                    // and messaged from inside it.
                    task.OnAddTask();
                    return task.TaskId;
                }
            }
            
            TaskPriorityList.AddLast( task );
            task.OnAddTask();
            return task.TaskId;
        }
        
        /// <summary>
        /// タスクを解放する
        /// </summary>
        /// <param name="type">解放するタスクタイプ</param>
        public  void ReleaseTask( TaskType type )
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( type == node.Value.TaskType ) 
                {
                    // Flags every task of that type, not only the first.
                    ReleaseTask( node.Value );
                }
                
            }
            
        }

        /// <summary>
        /// タスクを解放しに来る
        /// </summary>
        /// <param name="taskId">解放したいタスクID</param>
        public void ReleaseTask(uint taskId)
        {
            Task task = GetTask(taskId);

            if (null != task)
            {
                // An id not in the list is ignored.
                ReleaseTask(task);
            }
        }

        /// <summary>
        /// タスクを解放する
        /// </summary>
        /// <param name="task">Task.</param> 
        public  void ReleaseTask( Task task )
        {
            // Only flags the task; OnRelease and unlinking happen in RemoveFinishedOrExpiredTasks
            // during LateUpdate. Releasing the same task again changes nothing further.
            task.IsReleased = true;
        }

       /// <summary>
       /// 全てのタスクを解放する
       /// </summary>
        public void ReleaseAllTask()
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                ReleaseTask( node.Value );
            } 
        }
        
        private void RemoveFinishedOrExpiredTasks()
        {
            // Walks from the last node back to the first. The previous node is taken before the
            // current one is removed, so removing it does not break the walk.
            LinkedListNode<Task> node  = TaskPriorityList.Last;
            LinkedListNode<Task> next;
            
            while( node != null )
            {
                if( TryGetTask( node.Value, out next ) )
                {
                    node = next.Previous;
                    
                    if( next.Value.IsReleased )
                    {
                        // OnRelease is called while the task is still linked; the node is removed
                        // afterwards.
                        next.Value.OnRelease();
                        TaskPriorityList.Remove( next );
                    }
                    
                }
            }
            
        }
        
        
        public bool TryGetTask( Task pointer, out LinkedListNode<Task> task )
        {
            // LinkedList.Find is a linear search from the head that compares values by equality.
            task = TaskPriorityList.Find( pointer );
            
            return ( task != null );
        }
        
       /// <summary>
       /// タスクにメッセージを送る
       /// タスクの更新処理終了後に送られる
       /// </summary>
       /// <param name="targetTaskType">対象のタスク種類</param>
       /// <param name="messageID">メッセージ種類</param>
       /// <param name="param">引数</param>
        public void SendMessage( TaskType targetTaskType , int messageID, object param )
        {
            // Only queued here; delivery happens in LateUpdate, after released tasks are removed.
            MessageQueue.Enqueue( new Message( targetTaskType , messageID , param ) );
        }

       /// <summary>
       /// タスクにメッセージを送る
       /// タスクの更新処理終了後に送られる
       /// </summary>
       /// <param name="taskId">対象のタスク番号</param>
       /// <param name="messageID">メッセージ種類</param>
       /// <param name="param">引数</param>
        public void SendMessage( uint taskId , int messageID, object param )
        {
            MessageQueue.Enqueue( new Message( taskId , messageID , param ) );
        }


        /// <summary>
        /// タスクにメッセージを送る
        /// すぐに対象のタスク処理を行う
        /// </summary>
        /// <param name="targetTaskType">対象のタスク種類</param>
        /// <param name="messageID">メッセージ種類</param>
        /// <param name="param">引数</param>
        public object PostMessage( TaskType targetTaskType, int messageID, object param )
        {
            return PostMessage( new Message( targetTaskType , messageID , param ) );
        }

        /// <summary>
        /// タスクにメッセージを送る
        /// すぐに対象のタスク処理を行う
        /// </summary>
        /// <param name="taskId">対象のタスク番号</param>
        /// <param name="messageID">メッセージ種類</param>
        /// <param name="param">引数</param>
        public object PostMessage(uint taskId, int messageID, object param)
        {
            return PostMessage(new Message(taskId, messageID, param));
        }

        
        /// <summary>
        /// タスクにメッセージを送る
        /// </summary>
        /// <param name="msg">メッセージ</param>
        public object PostMessage( Message msg )
        {
            object projectedReturn = null;
            
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                // A nonzero TargetTaskId addresses one task: the first match handles the message
                // and its result is returned at once, so type and broadcast routing never apply to
                // that message.
                if( msg.TargetTaskId != 0 ) 
                {
                    if( msg.TargetTaskId == node.Value.TaskId )
                    {
                        return node.Value.HandleMessage( msg );
                    }
                }
                else if( msg.TargetTaskType == TaskType.Broadcast || msg.TargetTaskType == node.Value.TaskType )
                {
                    // Type or Broadcast routing calls every matching task in priority order and
                    // keeps only the last result; with no match the method returns null. Released
                    // tasks still in the list are not skipped here.
                    projectedReturn = node.Value.HandleMessage ( msg ); 
                }
            }
            
            return projectedReturn;
        }
        
        
        /// <summary>
        /// タスクを取得する
        /// </summary>
        /// <returns><c>true</c>, タスクはある, <c>false</c> タスクはない.</returns>
        public bool TryGetTask( TaskType targetTaskType )
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( targetTaskType == node.Value.TaskType )
                {
                    // Also counts tasks that are flagged released but not yet removed.
                    return true;
                }
            }
            
            return false;
        }
        
        public Task GetTask( uint taskId )
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( taskId == node.Value.TaskId )
                {
                    return node.Value;
                }
            }
            
            return null;
        }
        
        public Task GetTask( TaskType targetTaskType )
        {
            for( LinkedListNode<Task> node = TaskPriorityList.First; node != null; node = node.Next )
            {
                if( targetTaskType == node.Value.TaskType )
                {
                    // Returns the first task of that type in priority order, or null; tasks
                    // flagged released but not yet removed are included.
                    return node.Value;
                }
            }
            
            return null;
        }
    }
}
