#region Using directives

using System.Reflection;

#endregion

[assembly: AssemblyTitle("みまもりカム")]
[assembly: AssemblyProduct("みまもりカム")]
[assembly: AssemblyDescription("みまもりカムは、カメラを使って監視を行うシンプルなアプリケーションです。見守り、防犯、記録用にご利用ください。※注意：本ツールは合法的な目的でのみ使用してください。無断でのカメラ利用は法律で禁止されています。無断で他人の映像や音声を記録することは違法であり、本ツールは他者の権利を侵害する目的で使用しないでください。")]
[assembly: AssemblyCompany("見本太郎@サンプル工房")]
[assembly: AssemblyCopyright("©2025 見本太郎@サンプル工房")]
