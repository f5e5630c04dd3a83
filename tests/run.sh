#!/usr/bin/env bash
# Builds the program, starts the Azure DevOps stand-in and checks both definitions.
cd "$(dirname "$0")/.."
dotnet build src/AzDevOpsVarCheckCore -v q -nologo || exit 1
PORT=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
python3 stubs/release_server.py "$PORT" & SERVER=$!
trap 'kill $SERVER' EXIT
for _ in $(seq 50); do (: </dev/tcp/127.0.0.1/"$PORT") 2>/dev/null && break; sleep 0.1; done
passed=0 failed=0
check() { if eval "$2"; then passed=$((passed+1)); else failed=$((failed+1)); echo "FAIL: $1"; fi; }
run() { OUT=$(dotnet run --no-build --project src/AzDevOpsVarCheckCore -- MyProject "$1" token user "http://127.0.0.1:$PORT/"); CODE=$?; }
run 1
check "definition 1 names Timeout missing from Prod" '[[ "$OUT" == *"Timeout is not scoped in Prod"* ]]'
check "definition 1 names no gap in Dev" '[[ "$OUT" != *"scoped in Dev"* ]]'
check "definition 1 exits 160" '[ $CODE -eq 160 ]'
run 2
check "definition 2 prints no gap" '[[ "$OUT" != *"is not scoped in"* ]]'
check "definition 2 exits 0" '[ $CODE -eq 0 ]'
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
