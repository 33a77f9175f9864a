/*
 * Binds a native Objective-C class registered as "SimpleClass" so managed code can create it and
 * send it the "doIt" and "get_icon:" messages. Each message-sending member checks IsDirectBinding.
 * When the runtime type's assembly is the binding assembly, the message goes to the object's own
 * Handle. For a managed subclass, it goes through objc_msgSendSuper instead, so the native
 * implementation runs rather than looping back into a managed override. Selector and class handles
 * are looked up once and kept in static fields.
 */
namespace converge.mac {
	[global::Foundation.Register ("SimpleClass", true)]
	public class SimpleClass : global::Foundation.NSObject {
		private const string selDoIt = "doIt";

		private const string selGet_icon_ = "get_icon:";

		public override global::System.IntPtr ClassHandle { get { return class_ptr; } }

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::Foundation.Export ("init")]
		public SimpleClass()
			: base (global::Foundation.NSObjectFlag.Empty)
		{
			// IsDirectBinding has to be set before "init" is sent, because it chooses between the
			// plain and the super send.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
			if (IsDirectBinding) {
				var _handle = global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle (@"init"));
				InitializeHandle (_handle, @"init");
			} else {
				var _handle = global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle (@"init"));
				InitializeHandle (_handle, @"init");
			}
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected SimpleClass (global::Foundation.NSObjectFlag t)
			: base (t)
		{
			// This constructor and the IntPtr one send no message, so the binding flag is the only
			// state they set.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected internal SimpleClass (global::System.IntPtr handle)
			: base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		[global::Foundation.Export ("doIt")]
		public virtual int DoIt ()
		{
			if (IsDirectBinding) {
				// The native int result is returned unchanged.
				return global::ApiDefinition.Messaging.int_objc_msgSend (this.Handle, selDoItHandle);
			} else {
				return global::ApiDefinition.Messaging.int_objc_msgSendSuper (this.SuperHandle, selDoItHandle);
			}
		}

		[global::Foundation.Export ("get_icon:")]
		public virtual void get_icon (global::Foundation.NSString file_path)
		{
			// The null check comes first, because GetHandle is then called on the argument.
			if (file_path == null)
				throw new global::System.ArgumentNullException ("file_path");
			var nsfile_path = file_path.GetHandle ();

			if (IsDirectBinding) {
				global::ApiDefinition.Messaging.void_objc_msgSend_IntPtr (this.Handle, selGet_icon_Handle, nsfile_path);
			} else {
				global::ApiDefinition.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selGet_icon_Handle, nsfile_path);
			}
		}

		private static readonly global::System.IntPtr selDoItHandle = global::ObjCRuntime.Selector.GetHandle ("doIt");

		private static readonly global::System.IntPtr selGet_icon_Handle = global::ObjCRuntime.Selector.GetHandle ("get_icon:");

		private static readonly global::System.IntPtr class_ptr = global::ObjCRuntime.Class.GetHandle ("SimpleClass");
	}
}
